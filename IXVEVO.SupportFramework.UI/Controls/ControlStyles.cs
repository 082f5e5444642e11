using System.Windows.Controls;

namespace IXVEVO.SupportFramework.UI.Controls
{
    /// <summary>
    /// Scroll viewer of the step lists.
    /// </summary>
    public class ScrollViewerLight : ScrollViewer
    {
    }

    /// <summary>
    /// Button without a background, such as the close button of a message box.
    /// </summary>
    public class ButtonTransparent : Button
    {
    }

    /// <summary>
    /// Text block of the common text, such as a message box title.
    /// </summary>
    public class TextBlockCommon : TextBlock
    {
    }
}
