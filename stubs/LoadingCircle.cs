// Stand-in for MRG.Controls.UI (not served): an empty control, so the using stands.
namespace MRG.Controls.UI
{
    public class LoadingCircle : System.Windows.Forms.Control
    {
    }
}
