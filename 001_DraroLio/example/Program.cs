using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DraroLio;

// The host's part: where a web page's script creates the control and calls it, this creates
// TGPdfSign and calls the methods named on the command line in order, each name followed by that
// method's arguments, and prints each result on its own line.
class Program
{
    static int Main(string[] args)
    {
        TGPdfSignInterface control = new TGPdfSign();
        for (int i = 0; i < args.Length; )
        {
            MethodInfo method = typeof(TGPdfSignInterface).GetMethod(args[i]);
            if (method == null)
            {
                Console.Error.WriteLine("No such method: " + args[i]);
                return 1;
            }
            ParameterInfo[] parameters = method.GetParameters();
            if (i + parameters.Length >= args.Length)
            {
                Console.Error.WriteLine(method.Name + " takes " + string.Join(", ", parameters.Select(p => p.Name)));
                return 1;
            }
            object[] values = parameters.Select((p, k) => Convert.ChangeType(args[i + 1 + k], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            Console.WriteLine(method.Invoke(control, values));
            i += 1 + parameters.Length;
        }
        return 0;
    }
}
