using System;
using System.Collections.Generic;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A grid of choices, Columns to a row, of which one is selected. Each option is a value
    /// (Item1) with its shown text (Item2). Setting SelectedIndex does not raise SelectionChanged;
    /// Select does, when the user picks another option.
    /// </summary>
    public class SelectionList : GuiObject
    {
        public List<Tuple<object, string>> Options;

        public int SelectedIndex;

        public int Columns = 1;

        public event EventHandler<PopupWindowSelectionChangedEventArgs> SelectionChanged;

        public SelectionList(List<Tuple<object, string>> options)
        {
            GuiObjectType = GuiObjectType.SelectionList;
            Options = options;
        }

        public void Select(int index)
        {
            if (!Enabled || index == SelectedIndex || index < 0 || index >= Options.Count)
            {
                return;
            }

            SelectedIndex = index;
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, new PopupWindowSelectionChangedEventArgs { SelectedIndex = index });
            }
        }
    }
}
