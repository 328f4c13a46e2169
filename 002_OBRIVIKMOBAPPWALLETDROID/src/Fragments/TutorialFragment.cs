/*
 * Shows one tutorial step: a numbered badge, instruction text, body text and an image rendered by
 * a WebView from a bundled HTML asset. The argument constructor fills the fields when the code
 * creates a page. The parameterless one lets the system recreate it, and OnCreate then refills the
 * fields from the four bundle keys that OnSaveInstanceState writes. OnCreateView only reads the
 * fields and styles the views with the colors service.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Content;
using AndroidX.Fragment.App;
using OBRIVIK.MOB.APP.WALLET.Services;
using Android.Webkit;
using Android.Graphics;
using OBRIVIK.MOB.APP.WALLET.Models;
using Google.Android.Material.BottomSheet;
using OBRIVIK.MOB.APP.WALLET.Helpers;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Fragments
{
    public class TutorialFragment : Fragment
    {
        private string instructions;
        private string number;
        /// <summary>
        /// Only its Text and ImageName are used, and only those two survive a save and restore.
        /// </summary>
        private ItemList data;

        /// <summary>
        /// Parameterless constructor lets the system recreate the fragment; fields are then filled
        /// from the saved bundle in OnCreate.
        /// </summary>
        public TutorialFragment() { }
        public TutorialFragment(string instructions, string number, ItemList data)
        {
            this.instructions = instructions;
            this.number = number;
            this.data = data;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            //Restore the fragment's state here
            if (!(savedInstanceState is null))
            {
               instructions  = savedInstanceState.GetString("instructions");
               number = savedInstanceState.GetString("number");
               // A new ItemList holds just the two saved strings, not the original object.
               data = new ItemList();
               data.Text = savedInstanceState.GetString("Text");
               data.ImageName = savedInstanceState.GetString("ImageName");
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater is null)
            {
                return null;
            }

            var view = inflater.Inflate(Resource.Layout.fragment_tutorial, container, false);

            var colorsService = ServiceLocator.Get<IColorsService>();

            var textViewInstructions = view.FindViewById<TextView>(Resource.Id.instructionsTextView);
            // A null or empty value shows as an empty string.
            textViewInstructions.Text = string.IsNullOrEmpty(instructions) ? string.Empty : instructions;
            textViewInstructions.SetFont(Resource.Font.montserrat_medium, 21);
            textViewInstructions.SetTextColor(colorsService.Primary.ToColor());
            textViewInstructions.TextAlignment = TextAlignment.Center;

            var textViewNumber = view.FindViewById<TextView>(Resource.Id.numberTextView);
            textViewNumber.Text = number;
            textViewNumber.SetFont(Resource.Font.montserrat_medium, 25);
            textViewNumber.SetTextColor(colorsService.White.ToColor());
            textViewNumber.TextAlignment = TextAlignment.Center;
            // Gives the number a drawn background from the Secondary color and a White color,
            // passing 23dp and 3dp converted to pixels.
            textViewNumber.SetRoundDrawable(colorsService.Secondary.ToColor(), 23.DpsToPixels(Context), colorsService.White.ToColor(), 3.DpsToPixels(Context));
            
            var textViewText = view.FindViewById<TextView>(Resource.Id.textView);
            textViewText.Text = data.Text;
            textViewText.SetFont(Resource.Font.montserrat_medium, 18);
            textViewText.SetTextColor(colorsService.Primary.ToColor());
            textViewText.TextAlignment = TextAlignment.Center;

            var imageUriAdress = $"file:///android_asset/SvgLoader.html?image={data.ImageName}";
            var imageView = view.FindViewById<WebView>(Resource.Id.imageView);
            // A transparent background lets the fragment's background show around the loaded page.
            imageView.SetBackgroundColor(Color.Transparent);
            imageView.Settings.JavaScriptEnabled = true;
            imageView.LoadUrl(imageUriAdress);

            return view;
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            // The base call and the saves happen only when a bundle is given. These keys must
            // match the ones OnCreate reads.
            if (!(outState is null))
            {
                //Save the fragment's state here
                base.OnSaveInstanceState(outState);
                outState.PutString("instructions", instructions);
                outState.PutString("number", number);
                // With null data, Text and ImageName are saved as null, and OnCreate then builds
                // an ItemList with null values.
                outState.PutString("Text", data?.Text);
                outState.PutString("ImageName", data?.ImageName);
            }
        }
    }
}
