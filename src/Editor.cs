using System.Windows.Forms;

namespace LevelEditor {
    public class Editor{
        public Editor() { }
    }

    #region TutBox class
    /// <summary>
    /// A hint box at position x, y showing its own text.
    /// </summary>
    public class TutBox {

        public int x = 0;
        public int y = 0;

        public string text = "";

        /// <summary>
        /// Copy shares the text reference; strings are immutable, so later edits to either box stay
        /// independent.
        /// </summary>
        public TutBox clone() {
            TutBox t = new TutBox();
            t.x = this.x;
            t.y = this.y;
            t.text = this.text;
            return t;
        }
    }
    #endregion
}
