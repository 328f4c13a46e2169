/*
 * Binds a list to spinner rows built from the spinner_item_string layout under the current
 * activity, then restyles each row after the base adapter creates it. The closed view and the
 * drop-down rows both go through one styling step. That step sets the montserrat_regular font at
 * size 16 and picks the text color by position.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using OBRIVIK.MOB.APP.WALLET.Services;
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Helpers
{
    public class ArrayAdapterWithPlaceHolder<T> : ArrayAdapter<T>
    {
        public ArrayAdapterWithPlaceHolder(IList<T> objects) : base(WalletApplication.CurrentActivity, Resource.Layout.spinner_item_string, objects)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            ConfigureTextView(position, view);
            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetDropDownView(position, convertView, parent);
            ConfigureTextView(position, view);
            return view;
        }

        static void ConfigureTextView(int position, View view)
        {
            var iColorsService = ServiceLocator.Get<IColorsService>();
            if (view is TextView)
            {
                var tv = (TextView)view;
                tv.SetFont(Resource.Font.montserrat_regular, 16);
                // Position 0 is treated as the placeholder, so only it gets the Base color and
                // every later row gets Primary; a one-item list shows only the Base color.
                tv.SetTextColor((position == 0 ? iColorsService.Base : iColorsService.Primary).ToColor());
            }
        }

    }
}
