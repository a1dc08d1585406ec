/*
 * Autofac module that registers nothing; loading it adds no components.
 */
using Autofac;

namespace Lanviza.Common
{
    public class LanvizaModule : Module
    {
    }
}
