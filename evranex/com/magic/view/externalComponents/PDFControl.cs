using evranex.com.magic.vm.externalComponents;

namespace evranex.com.magic.view.externalComponents
{
    /// <summary>
    /// The PDF component's place in the shelf. PDFManager hands the file to the system's PDF
    /// viewer, so there is nothing to show here.
    /// </summary>
    public class PDFControl : ExternalComponent
    {
        public PDFControl()
        {
            ShowWhileVisible(PDFManager.Instance);
        }
    }
}
