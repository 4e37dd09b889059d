using System;

namespace HtmlEddie
{
    /// <summary>
    /// Raised by the editor's Save button, with the editor as source.
    /// </summary>
    public delegate void SaveEventHandler(object source);

    /// <summary>
    /// Asked by the link dialog's Choose button for a link target; ChosenUrl stays null when
    /// nothing was chosen.
    /// </summary>
    public delegate void ChooseLinkHandler(object source, out string ChosenUrl);
}
