/*
 * Groups an examined-part code string, a description and a code. The first is converted from a
 * string and validated as a code string on construction.
 */
namespace Lanviza.Core
{
    public class BodyPart
    {
        public BodyPart(string bodyPartExamined, string description, string code)
        {
            BodyPartExamined = bodyPartExamined;
            Description = description;
            Code = code;
        }

        public CodeString BodyPartExamined { get; }

        public string Description { get; }

        public string Code { get; }
    }
}
