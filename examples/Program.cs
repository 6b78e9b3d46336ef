using System;

namespace Examples
{
    /// <summary>
    /// One short example per part: does the host's part (creates the objects, runs a few frames,
    /// calls the service) and prints what came back. Usage: dotnet run --project examples -- &lt;part&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : "";
            switch (part)
            {
                case "obdenix": ObdeNixExample.Run(); return 0;
                case "privodex": PrivoDexExample.Run(); return 0;
                case "hfxlocalization": HfxLocalizationExample.Run(); return 0;
                case "houston": HoustonExample.Run(); return 0;
                case "game": GameExample.Run(); return 0;
                default:
                    Console.WriteLine("usage: dotnet run --project examples -- <obdenix|privodex|hfxlocalization|houston|game>");
                    return 1;
            }
        }
    }
}
