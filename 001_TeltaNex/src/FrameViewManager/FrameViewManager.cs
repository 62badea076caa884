/*
 * Adds and removes info boxes, each a Frame containing a Label, in any Forms layout by string key,
 * through extension methods on Layout<View>. One static dictionary holds every box added this way
 * across all layouts, so a key names at most one box in the whole app. Add creates and records the
 * box; Remove takes its frame out of the layout passed in and forgets the key.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace TeltaNex.FrameViewManager
{
    /// <summary>
    /// Value type, so a copy taken from the dictionary is separate from the stored entry.
    /// </summary>
    public struct InfoBox
    {
        //================VARIABLES===============//
        Frame frame;
        Label label;
        //================VARIABLES===============//

        //================CONSTRUCTORS===============//
        public InfoBox(Frame frame, Label label)
        {
            this.frame = frame;
            this.label = label;
        }
        //================CONSTRUCTORS===============//

        //=================GETTERS AND SETTERS=================//
        public Frame Frame
        {
            get { return frame; }
            set { frame = value; }
        }

        public Label Label
        {
            get { return label; }
            set { label = value; }
        }
        //=================GETTERS AND SETTERS=================//
    }
    public static class FrameViewManager
    {
        /// <summary>
        /// Shared by every layout; keys are global, not per layout.
        /// </summary>
        public static Dictionary<string, InfoBox> infoboxDict = new Dictionary<string, InfoBox>();

        /// <summary>
        /// An existing key makes this return with nothing changed, even when the text differs.
        /// </summary>
        public static void AddInformationBoxToIndex(this Layout<Xamarin.Forms.View> view, string key, int index, string labelText)
        {
            if (infoboxDict.ContainsKey(key))
                return;

            InfoBox box = new InfoBox(new Frame(), new Label());
            box.Frame.Content = box.Label;
            box.Label.Text = labelText;

            var viewCollection = view.Children;
            // An index up to Count inserts at that position; a larger one appends. For example,
            // with 3 children, index 3 and index 7 both end up last.
            if (viewCollection.Count >= index)
            {
                viewCollection.Insert(index, box.Frame);
            }
            else
            {
                viewCollection.Add(box.Frame);
            }

            infoboxDict.Add(key, box);
        }

        public static void RemoveInformationBox(this Layout<Xamarin.Forms.View> view, string key)
        {
            if (!infoboxDict.ContainsKey(key))
                return;

            InfoBox box;

            // Looks up the stored box so its frame can be removed from this layout's children.
            infoboxDict.TryGetValue(key, out box);
            box.Label = null;
            view.Children.Remove(box.Frame);
            box.Frame = null;

            // The key is dropped even if the frame was not among this layout's children.
            infoboxDict.Remove(key);
        }
    }
}
