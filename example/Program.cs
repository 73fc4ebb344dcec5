/*
 * Builds an in-memory outline of a SQLWindows application by creating each part and handing it to
 * one CSalFile. The parts are documentation, an include, constants, an enum, an array variable, an
 * external DLL function, a global function and a class. The outline is saved to the path in the
 * first argument. Save comes last, after every Add call. Main returns 2 when the path is missing,
 * 1 on a CSalException during saving, and 0 on success.
 */
using System;
using SalCDK;

namespace SalCDKExample
{
    /// <summary>
    /// Writes a small SQLWindows application outline: Example PATH [dynalib]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example PATH.apl [dynalib]");
                return 2;
            }

            CSalFile file = new CSalFile();
            file.AddDocumentation("Customer list helpers written by SalCDK");
            file.AddFileInclude("qckttip.apl");

            file.AddConstant(new CSalConstant("MAX_ROWS", "250", SalDataType.Number));
            file.AddConstant(new CSalConstant("APP_TITLE", "Customers", SalDataType.String));

            CSalEnum direction = new CSalEnum("eDirection");
            direction.AddItem("North");
            direction.AddItem("South", 7);
            file.AddEnum(direction);

            CSalVariable names = new CSalVariable("sNames", SalDataType.String, false, string.Empty, true);
            names.SetIndexRange(12);
            file.AddVariable(names);

            CSalExternalLibrary user32 = new CSalExternalLibrary("USER32.DLL");
            CSalExternalFunction beep = new CSalExternalFunction("MessageBeep", new CSalVariable("bOk", SalDataType.Boolean, false));
            beep.AddParameter(new CSalVariable("nType", SalDataType.Number, false));
            user32.AddFunction(beep);
            file.AddExternalLibrary(user32);

            CSalFunction count = new CSalFunction("CountNames", new CSalVariable("nCount", SalDataType.Number, false));
            count.AddDescription("Counts the names that are set");
            count.AddParameter(new CSalVariable("sFirst", SalDataType.String, false));
            count.AddParameter(new CSalVariable("nTotal", SalDataType.Number, true));
            count.AddLocalVariable(new CSalVariable("nIndex", SalDataType.Number, false));
            // The second AddLine argument rises with block depth in the script: the If at 1 sits
            // inside the While at 0, its Set at 2 sits inside the If, and the index step at 1
            // closes each loop pass.
            count.AddLine("Set nTotal = 0", 0);
            count.AddLine("While nIndex < MAX_ROWS", 0);
            count.AddLine("If sNames[nIndex] != ''", 1);
            count.AddLine("Set nTotal = nTotal + 1", 2);
            count.AddLine("Set nIndex = nIndex + 1", 1);
            count.AddLine("Return nTotal", 0);
            file.AddFunction(count);

            CSalClass customer = new CSalClass("fcCustomer");
            customer.AddDescription("A customer record");
            customer.AddDerivedFrom("fcRecord");
            customer.AddLocalVariable(new CSalVariable("sName", SalDataType.String, false));
            CSalFunction getName = new CSalFunction("GetName", new CSalVariable("sResult", SalDataType.String, false));
            getName.AddLine("Return sName", 0);
            customer.AddFunction(getName);
            file.AddClass(customer);

            try
            {
                // The flag is true only when a second argument equals "dynalib" exactly, so
                // "Dynalib" gives false.
                file.Save(args[0], args.Length > 1 && args[1] == "dynalib");
            }
            catch (CSalException e)
            {
                // Names the class and method recorded on the exception and appends the inner
                // message when one exists; exceptions other than CSalException escape Main.
                Console.Error.WriteLine(e.SourceClass + "." + e.SourceFcn + ": " + e.Message
                    + (e.InnerException == null ? string.Empty : " " + e.InnerException.Message));
                return 1;
            }
            Console.WriteLine("Wrote " + args[0]);
            return 0;
        }
    }
}
