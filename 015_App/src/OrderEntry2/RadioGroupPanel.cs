using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// A row of radio buttons that belong together (the SL/TP panel's Ask / Bid trigger choice): a
    /// panel, so that checking one clears the others, that gives its buttons equal columns across
    /// its width, in the left-to-right order they were placed in.
    /// </summary>
    public class RadioGroupPanel : Panel
    {
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var buttons = new System.Collections.Generic.List<Control>();
            foreach (Control control in Controls)
                buttons.Add(control);
            int count = buttons.Count;
            if (count == 0)
                return;
            buttons.Sort((a, b) => a.Left.CompareTo(b.Left));
            int width = ClientSize.Width / count;
            for (int i = 0; i < count; i++)
                buttons[i].Bounds = new System.Drawing.Rectangle(i * width, 0, i == count - 1 ? ClientSize.Width - i * width : width, ClientSize.Height);
        }
    }
}
