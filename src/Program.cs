/*
 * Starts the editor by running one Editor window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace LevelEditor {
    static class Program {
        [STAThread]
        static void Main() {
            Application.Run(new Editor());
        }
    }
}
