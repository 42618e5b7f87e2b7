// Stand-in for PDFTron PDFNet (pdftron, pdftron.Common): the SDK's start-up and licence check and
// its exception. The licence check stays in force: this stand-in accepts no key, so Initialize
// always fails as for an invalid key, and nothing of the SDK works before it succeeds.
namespace pdftron
{
    public static class PDFNet
    {
        // Set only by a successful Initialize, which this stand-in never has.
        internal static bool IsInitialized { get; private set; }

        public static void Initialize(string licenseKey)
        {
            throw new pdftron.Common.PDFNetException("Invalid license key: PDFNet is not licensed in this build.");
        }

        public static void EnableJavaScript(bool enable)
        {
        }

        public static void SetViewerCache(int maxCacheSize, bool onDisk)
        {
        }

        public static void Terminate()
        {
        }
    }
}

namespace pdftron.Common
{
    public class PDFNetException : System.Exception
    {
        public PDFNetException(string message)
            : base(message)
        {
        }

        public string GetMessage()
        {
            return Message;
        }
    }
}
