/*
 * Hosts a WCF service in a console process. The optional first argument names a parent process;
 * initialize builds the host, which is opened, and the loop then polls every half second until the
 * parent is gone, ExitRequested is set or Esc is pressed, passing other keys to processUserInput.
 * After a normal exit, deinitialize runs with its exceptions swallowed. An exception from
 * initialize, Open or processUserInput skips deinitialize and is printed rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;

namespace Lanviza.Hardware
{
    public static class HardwareServiceProcess
    {
        public const string SEPARATOR_LINE = "------------------------";
        /// <summary>
        /// Public static fields are shared with any code in the process; setting ExitRequested ends
        /// the loop at its next pass.
        /// </summary>
        public static ServiceHost Host = null;
        public static bool ExitRequested = false;
        public static int ParentProcessId;

        public static void Run(string[] args,
            Func<string[], ServiceHost> initialize,
            Action<string[]> deinitialize,
            Action<ConsoleKeyInfo> processUserInput)
        {
            try
            {
                // -1 marks no parent; a failed TryParse writes 0, so an argument like "abc" also
                // leaves the parent checks off because both need a value above zero.
                ParentProcessId = -1;
                if(args.Length > 0)
                    int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out ParentProcessId);

                Console.WriteLine($"{Assembly.GetCallingAssembly()} started");
                Console.WriteLine(SEPARATOR_LINE);

                if(ParentProcessId > 0)
                    Console.WriteLine($"Parent process ID: {ParentProcessId}");

                Host = initialize.Invoke(args);
                Host.Open();

                Console.WriteLine("Press Esc to close");

                var baseAddress = Host.BaseAddresses.FirstOrDefault();
                Console.WriteLine($"Listening on: {baseAddress}");

                while(true)
                {
                    if(ParentProcessId > 0)
                    {
                        try
                        {
                            // GetProcessById throws when no process has that ID, which the catch
                            // below treats as the parent being gone; the Process object is
                            // disposed on every pass.
                            using(var parent = Process.GetProcessById(ParentProcessId))
                            {
                                if(parent.HasExited)
                                {
                                    Console.WriteLine("Parent process has exited, exiting");
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            Console.WriteLine("Parent process was not found, exiting");
                            break;
                        }
                    }

                    if(ExitRequested)
                        break;

                    // Checking KeyAvailable first keeps ReadKey from blocking, so the parent and
                    // exit checks keep running without a key press; ReadKey(true) does not echo.
                    if(Console.KeyAvailable)
                    {
                        var key = Console.ReadKey(true);
                        if(key.Key == ConsoleKey.Escape)
                        {
                            break;
                        }

                        processUserInput(key);

                    }

                    // Exit requests and key presses are noticed up to 500 ms late.
                    Thread.Sleep(500);
                }
                
                try
                {
                    deinitialize(args);
                }
                catch
                {
                    // ignored
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error occured");
                Console.WriteLine(ex);
            }
        }
    }
}
