using System.Windows.Forms;

namespace OrderEntry2
{
  /// <summary>
  /// A group of the sidebar's buttons (the top group and the bottom group of SidebarControl). Each button
  /// comes docked to the top or the bottom; the buttons stand from top to bottom in the order they are added.
  /// </summary>
  public class SidebarPanel : Panel {
    public SidebarPanel() {
      DoubleBuffered = true;
    }

    public void AddButton(Control button) {
      Controls.Add(button);
      // Docking places the control added last nearest the edge; a top-docked button is moved behind the
      // earlier ones so that it stands below them.
      if (button.Dock == DockStyle.Top) {
        button.BringToFront();
      }
    }
  }
}
