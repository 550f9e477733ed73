/*
 * Delegate type returning a Windows Forms Cursor for a given name.
 */
using System.Windows.Forms;

namespace App.Runtime
{
    public delegate Cursor CursorLoader(string name);
}
