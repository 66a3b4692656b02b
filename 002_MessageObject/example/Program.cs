using System;
using MessageObject;
using MessageObject.DateBean;

// Loads the settings from the Config.ini shipped beside this program and prints a few of them,
// then the FAQ titles that FaqOperate keeps.
class Program
{
    static void Main()
    {
        DetectionContext context = DetectionContext.Instance;
        Console.WriteLine("TOOL_NAME=" + context.TOOL_NAME);
        Console.WriteLine("OtherParam=" + string.Join(",", context.Controls.Keys));
        Console.WriteLine("CAType=" + context.CAType);
        Console.WriteLine("Login_Url=" + context.Login_Url);
        Console.WriteLine("PRODUCT_NAME_EN=" + context.PRODUCT_NAME_EN);
        Console.WriteLine("TrueWebAddress=" + string.Join(",", context.AddressList));
        Console.WriteLine("Versions=" + string.Join(",", context.Versions.Keys));
        FaqInfo faq = FaqOperate.getfaqinfo();
        if (faq == null)
        {
            Console.WriteLine("FAQ: none");
            return;
        }
        foreach (FaqInfoItem item in faq.faqhelp)
        {
            Console.WriteLine("FAQ: " + item.faqtitle);
        }
    }
}
