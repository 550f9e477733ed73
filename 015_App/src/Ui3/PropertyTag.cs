using ChartStyles;

namespace Ui3
{
    /// <summary>
    /// What a settings control carries in its Tag: the setting it edits (Property), and for the entries of an
    /// ordered settings list (the tab order) the id of the control it names, its title and whether it is on.
    /// </summary>
    public class PropertyTag
    {
        private string propID;
        private string title;
        private bool enabled = true;

        public PropertyItem Property { get; set; }

        public string getPropID()
        {
            return propID;
        }

        public void setPropID(string id)
        {
            propID = id;
        }

        public string getTitle()
        {
            return title;
        }

        public void setTitle(string title)
        {
            this.title = title;
        }

        public bool getEnabled()
        {
            return enabled;
        }

        public void setEnabled(bool enabled)
        {
            this.enabled = enabled;
        }

        public override string ToString()
        {
            return title ?? propID;
        }
    }
}
