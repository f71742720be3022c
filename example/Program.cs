using System;
using ElriBex;

namespace Example
{
    /// <summary>
    /// Writes a text to the registry, reads it back, shows what the parse helpers make of it, and
    /// deletes it again.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: Example.exe <subkey under HKEY_CURRENT_USER> <value name> <text>");
                return 1;
            }
            string subKey = args[0];
            string name = args[1];

            bool written = SquirrelsWindowsRegistry.Write(RegistryRootKeys.HKEY_CURRENT_USER, subKey, name, args[2]);
            Console.WriteLine("Written: " + written);
            string text = SquirrelsWindowsRegistry.Read(RegistryRootKeys.HKEY_CURRENT_USER, subKey, name);
            Console.WriteLine("Read back: " + text);

            bool boolValue;
            bool ok = CalviRioExtendedFunctionality.TryParseBool(text, out boolValue);
            Console.WriteLine("TryParseBool: " + ok + ", " + boolValue);

            int intValue;
            ok = CalviRioExtendedFunctionality.TryParseInt(text, 0, out intValue);
            Console.WriteLine("TryParseInt: " + ok + ", " + intValue);

            double doubleValue;
            ok = CalviRioExtendedFunctionality.TryParseDouble(text, out doubleValue);
            Console.WriteLine("TryParseDouble: " + ok + ", " + doubleValue);

            DateTime? dateValue;
            ok = CalviRioExtendedFunctionality.TryParseDateTime(text, out dateValue);
            Console.WriteLine("TryParseDateTime: " + ok + ", " + dateValue);

            WindowPosition position = WindowPosition.ParseFromString(text, ',');
            Console.WriteLine("WindowPosition.ParseFromString: " + (position != null) + ", " + position);

            bool deleted = SquirrelsWindowsRegistry.Delete(RegistryRootKeys.HKEY_CURRENT_USER, subKey, name);
            Console.WriteLine("Deleted: " + deleted);
            return 0;
        }
    }
}
