/*
 * Shows the wait cursor from construction until Dispose, so a using block covers its body.
 */
using System;
using System.Windows.Forms;

public class WaitCursor : IDisposable {
    public WaitCursor() {
        Cursor.Current = Cursors.WaitCursor;
    }

    public void Dispose() {
        Cursor.Current = Cursors.Default;
    }
}
