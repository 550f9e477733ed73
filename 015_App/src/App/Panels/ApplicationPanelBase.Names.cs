namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        /// <summary>The toolbar's visibility under the name the script IDE's panels use (= ShowToolBar).</summary>
        public virtual bool ToolbarVisible
        {
            get { return ShowToolBar; }
            set { ShowToolBar = value; }
        }

        /// <summary>The panel's table under the name the list panels use (= PositionStore; the column manager works on it).</summary>
        protected QuickTableControls.QuickTable _lTbl
        {
            get { return PositionStore; }
            set { PositionStore = value; }
        }

        /// <summary>The panel's table under its hashed name (= PositionStore: the vertical panels' base fills it, the history viewers create it).</summary>
        protected internal QuickTableControls.QuickTable zeo
        {
            get { return PositionStore; }
            set { PositionStore = value; }
        }

        /// <summary>The panel's application context under its hashed name (= application; the operation panel sets it to the one it is given).</summary>
        protected Core2.AppContext zju
        {
            get { return application; }
            set { application = value; }
        }

        /// <summary>The panel's search box under the name the list panels use (= findTarget).</summary>
        protected SearchControl _searchControl
        {
            get { return findTarget; }
            set { findTarget = value; }
        }

        /// <summary>
        /// The panel's table (= PositionStore, what the column manager works on) under the name the
        /// calendar panel uses: it points it at the table that asked for its settings, and clears it
        /// once they are applied.
        /// </summary>
        protected QuickTableControls.QuickTable table
        {
            get { return PositionStore; }
            set { PositionStore = value; }
        }

        /// <summary>The same search box under the calendars' and the high/low list's name.</summary>
        protected SearchControl searchControl
        {
            get { return findTarget; }
            set { findTarget = value; }
        }
    }
}
