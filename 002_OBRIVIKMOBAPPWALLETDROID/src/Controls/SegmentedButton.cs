/*
 * Draws a horizontal row of equal-width text options separated by thin border-coloured lines, with
 * at most one option highlighted as selected. Setting OptionList or IndexSelected, or clicking an
 * option, clears every child and rebuilds all option views from the current list and index, so no
 * option view survives between updates. Colours come from the colour service that Initialize looks
 * up, and every constructor runs Initialize. A click stores the tapped index and raises
 * IndexSelectedChanged only when that index differs from the previous one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.DROID.Helpers;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Controls
{
    public class SegmentedButton : LinearLayout
    {
        private int fontId;
        private int fontSizeSp;
        private Color selectedColor;
        private Color unselectedTextColor;
        private Color selectedTextColor;
        private Color borderColor;
        private IList<string> optionList;
        /// <summary>
        /// Null means no option is highlighted, and a value that matches no index also highlights
        /// nothing.
        /// </summary>
        private ushort? indexSelected;
        public ushort? IndexSelected 
        { 
            get
            {
                return indexSelected;
            }
            set
            { 
                indexSelected = value; UpdateView(value); 
            } 
        }
        public IList<string> OptionList
        { 
            get { return optionList; }
            set { optionList = value;
                if(IndexSelected != null)
                {
                    // A selection past the end of the new list is dropped without raising
                    // IndexSelectedChanged. For example, index 2 with a new two-item list becomes
                    // null.
                    if(IndexSelected >= optionList.Count)
                    {
                        indexSelected = default;
                    }
                }
                UpdateView(IndexSelected); 
            }
        }


        public event EventHandler<EventArgs> IndexSelectedChanged;

        public SegmentedButton(Context context) : base(context)
        {
            Initialize();
        }

        public SegmentedButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SegmentedButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SegmentedButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        public SegmentedButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        void Initialize()
        {
            var color = ServiceLocator.Get<IColorsService>();

            fontId = Resource.Font.montserrat_regular;
            fontSizeSp = 16;
            borderColor = color.BaseLighten40.ToColor();
            // This local white value, not the selectedColor field, becomes the selected text
            // colour and the rounded background set below.
            var selectedColor = color.White.ToColor();
            this.selectedColor = color.Secondary.ToColor();
            unselectedTextColor = color.Base.ToColor();
            selectedTextColor = selectedColor;

            LayoutParameters = new ViewGroup.LayoutParams(-1, 50.DpsToPixels(Context));
            Orientation = Orientation.Horizontal;
            SetGravity(GravityFlags.Center);
            OutlineProvider = new RoundedCornerViewOutlineProvider(5.DpsToPixels(Context));
            this.SetRoundDrawable(selectedColor, 10, borderColor, Context);
            OptionList = new List<string>();
            UpdateView(null);
        }
        void UpdateView(ushort? selected)
        {
            RemoveAllViews();
            for (short i = 0; i < OptionList.Count; i++)
            {
                // Copied so each click handler captures its own index, because by the time any
                // click runs the shared loop variable would hold OptionList.Count.
                var index = i;
                // A 1dp full-height separator comes before every option except the first, so three
                // options get two lines.
                if (i > 0)
                {
                    var line = new View(Context);
                    line.SetLinearLayoutParameters(1.DpsToPixels(Context), -1);
                    line.Background = new ColorDrawable(borderColor);
                    AddView(line);
                }

                var option = new TextView(Context);
                // Width -1 with weight 1 gives each option an equal share of the row.
                option.SetLinearLayoutParameters(-1, -1, 1);
                option.TextAlignment = TextAlignment.Center;
                option.Gravity = GravityFlags.Center;
                option.Text = OptionList[i];
                // With a null selected no comparison is true, so every option is drawn transparent
                // with the unselected text colour.
                option.Background = new ColorDrawable(i == selected ? selectedColor : Color.Transparent);
                option.SetTextColor(i == selected ? selectedTextColor : unselectedTextColor);
                option.SetFont(fontId, fontSizeSp);
                option.Click += (s, e) =>
                {
                    if (IndexSelected != index)
                    {
                        IndexSelected = (ushort?)index;
                        IndexSelectedChanged?.Invoke(this, new EventArgs());
                    }
                    // The row is rebuilt on every click, including a click on the option that is
                    // already selected.
                    UpdateView((ushort?)index);
                };

                AddView(option);
            }
        }
    }
}
