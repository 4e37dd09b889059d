/*
 * Interfaces for tree nodes and editor panels: a node creates its right-hand panel, publishes or
 * deletes itself, and exports into an existing XML document or text builder, and a panel cleans
 * itself up.
 */
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace Ixraro
{
    public interface IBlogTreeNode
    {
        Control CreateRigthPanel();
    }

    public interface IBlogUpdatingNode
    {
        bool PublishNode(); 
        bool DeleteNode();
    }
    /// <summary>
    /// Klasa reprezentuje wezel eksportujacy odpowiadajacy mu xml do istniejacego xml
    /// </summary>
    public interface IBlogExportingNode
    {
        bool XMLExportNode( ref XmlDocument doc, Blox blox );
        bool TXTExportNode( ref StringBuilder doc, Blox blox );
    }

    /// <summary>
    /// Klasa interfejsu reprezentujacego panel edytora prawego panelu
    /// </summary>
    public interface IRightPanel
    {
       void CleanUp();
    }
}
