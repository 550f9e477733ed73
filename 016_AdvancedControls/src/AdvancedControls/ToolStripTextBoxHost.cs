/*
 * Hosts an EditorControl inside a ToolStrip and re-raises the control's eqv key events as
 * EditorKeyDown, with the host as sender. ToolStripControlHost calls the subscribe and unsubscribe
 * overrides when the control is attached or detached. Those overrides connect eqv to
 * Editor_KeyDown, which forwards to the handlers stored in KeyDown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AdvancedControls
{
    public class ToolStripTextBoxHost : ToolStripControlHost
    {
        /// <summary>
        /// Uses an 'as' cast, so this returns null if the hosted control is not an EditorControl;
        /// the constructor always supplies one.
        /// </summary>
        public EditorControl Editor
        {
            get
            {
                return Control as EditorControl;
            }
        }

        public ToolStripTextBoxHost(string text) : base(new EditorControl())
        {
            Editor.Text = text;
        }


        public string EditorText
        {
            get { return Editor.eqr; }
            set { Editor.eqr = value; }
        }


        /// <summary>
        /// Backing delegate list for EditorKeyDown; the custom add and remove accessors change it
        /// without a lock.
        /// </summary>
        private KeyEventHandler KeyDown;
        public event KeyEventHandler EditorKeyDown
        {
            add
            {
                // Lock-free update: combine with the current list, then CompareExchange stores the
                // result only if the field still holds the list that was read; if another thread
                // changed it, retry with the newer value.
                KeyEventHandler keyEventHandler = KeyDown;
                KeyEventHandler obj;
                do
                {
                    obj = keyEventHandler;
                    var combine = (KeyEventHandler)Delegate.Combine(obj, value);
                    keyEventHandler = System.Threading.Interlocked.CompareExchange(ref KeyDown, combine, obj);
                }
                while ((object)keyEventHandler != obj);
            }
            remove
            {
                KeyEventHandler keyEventHandler = KeyDown;
                KeyEventHandler obj;
                do
                {
                    obj = keyEventHandler;
                    var combine = (KeyEventHandler)Delegate.Remove(obj, value);
                    keyEventHandler = System.Threading.Interlocked.CompareExchange(ref KeyDown, combine, obj);
                }
                while ((object)keyEventHandler != obj);
            }
        }

        public void ResetEditor()
        {
            Editor.byw();
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base 
            base.OnSubscribeControlEvents(control);
            ((EditorControl)control).eqv += new System.Windows.Forms.KeyEventHandler(Editor_KeyDown);
        }

        /// <summary>
        /// Replaces the sender with this host, so subscribers see the ToolStrip item rather than
        /// the inner control.
        /// </summary>
        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
                KeyDown(this, e);
        }

        /// <summary>
        /// The new delegate has the same target and method as the one added on subscribe, so -=
        /// matches and removes it.
        /// </summary>
        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            // Unsubscribe the Event Handler(s) raised in the Control's Events
            ((EditorControl)control).eqv -= new System.Windows.Forms.KeyEventHandler(Editor_KeyDown);
        }
    }
}
