// Example host: does Excel's part for the Rexcel add-in on the Excel / Excel-DNA stand-in (stubs/ExcelDna).
// Reads lines: "A1 =formula" or "A1 value", "calc", "wait", "select A1", "click <control id>", "quit".
using System;
using System.IO;
using System.Linq;
using ExcelDna.Integration;

namespace ExcelHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The .dna path comes from the first argument, or else from the file of that name
            // beside the executable.
            var dnaPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ixdaria.Rexcel.Addin.dna"));
            if (AppDomain.CurrentDomain.FriendlyName != "Excel")
            {
                // As Excel-DNA does, the add-in's config file (next to the .dna) is the configuration of the AppDomain it runs in.
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = Path.ChangeExtension(dnaPath, ".dll.config")
                };
                // The child AppDomain gets the same args, so it resolves the same .dna path.
                return AppDomain.CreateDomain("Excel", null, setup).ExecuteAssembly(typeof(Program).Assembly.Location, args);
            }
            ExcelStandIn.Start();
            ExcelStandIn.LoadAddIn(dnaPath);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splits at the first space only, so 'A1 =SUM(B1, C1)' gives the command 'A1' and
                // the argument '=SUM(B1, C1)'.
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var argument = parts.Length > 1 ? parts[1].Trim() : "";
                try
                {
                    switch (parts[0])
                    {
                        // Blank lines are ignored.
                        case "":
                            break;
                        case "calc":
                            ExcelStandIn.Calculate();
                            PrintFormulaCells();
                            break;
                        case "wait":
                            // Waits up to 120000 ms (two minutes) for pending asynchronous calls,
                            // then prints every formula cell whether or not they finished.
                            Console.WriteLine(ExcelStandIn.WaitForAsync(120000) ? "done" : "still running");
                            PrintFormulaCells();
                            break;
                        case "select":
                            ExcelStandIn.Select(argument);
                            break;
                        case "click":
                            ExcelStandIn.Click(argument);
                            break;
                        default:
                            // Any other first word is taken as a cell address and the argument as
                            // the formula or value to enter there; the returned grid is printed.
                            Print(ExcelStandIn.Enter(parts[0], argument));
                            break;
                    }
                }
                catch (Exception e)
                {
                    // An error from a command is printed and the loop continues, so one bad line
                    // doesn't end the session.
                    Console.WriteLine("error: " + e.Message);
                }
            }
            return 0;
        }

        private static void PrintFormulaCells()
        {
            foreach (var cell in ExcelStandIn.FormulaCells())
            {
                Console.WriteLine(cell + ":");
                Print(ExcelStandIn.GetGrid(cell));
            }
        }

        private static void Print(object[,] grid)
        {
            for (var r = 0; r < grid.GetLength(0); r++)
            {
                Console.WriteLine(string.Join("\t", Enumerable.Range(0, grid.GetLength(1)).Select(c => ExcelStandIn.Text(grid[r, c]))));
            }
        }
    }
}
