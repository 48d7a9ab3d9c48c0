/*
 * Thin wrappers over MessageBox that give each message kind its title and icon. ERROR(Exception)
 * shows the text that ns_Log.Log.log returns for the exception. CONFIRM defaults to No and returns
 * true only when Yes is clicked.
 */
using System;
using System.Windows.Forms;

public static class MSG {
    public static void ERROR(Exception ex) {
        MessageBox.Show(ns_Log.Log.log(ex), "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    public static void ERROR(string strError) {
        MessageBox.Show(strError, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    public static void WARNING(string strWarning) {
        MessageBox.Show(strWarning, "WARNING", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    public static void INFO(string strInfo) {
        MessageBox.Show(strInfo, "INFORMATION", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public static bool CONFIRM(string strConfirm) {
        return MessageBox.Show(strConfirm, "CONFIRM", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
    }
}
