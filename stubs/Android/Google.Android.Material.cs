// Stand-in for Google.Android.Material (Xamarin.Google.Android.Material): the bottom sheet dialog and dialog
// fragment (shown over the current window until dismissed, like any dialog) and the material switch.
using Android.Content;
using Android.OS;
using Android.Util;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }

        public BottomSheetDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(Context, Theme);
    }
}

namespace Google.Android.Material.Switch
{
    /// <summary>A material on/off switch.</summary>
    public class SwitchMaterial : global::Android.Widget.CompoundButton
    {
        public SwitchMaterial(Context context) : base(context)
        {
        }

        public SwitchMaterial(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
