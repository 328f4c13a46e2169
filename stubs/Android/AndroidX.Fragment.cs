// Stand-in for AndroidX.Fragment (Xamarin.AndroidX.Fragment): fragments of a FragmentActivity. A fragment's
// view is created when it is added (by a pager adapter into the pager, or by DialogFragment.Show into its
// dialog, which is shown over the current window until dismissed).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);
    }

    /// <summary>The fragments added to an activity.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            Host = activity;
        }

        internal FragmentActivity Host { get; }

        public IList<Fragment> Fragments
        {
            get { lock (fragments) return fragments.ToArray(); }
        }

        public Fragment FindFragmentByTag(string tag)
        {
            lock (fragments)
                return fragments.Find(fragment => fragment.Tag == tag);
        }

        /// <summary>Attaches the fragment and creates its view (OnCreate, then OnCreateView).</summary>
        internal View Add(Fragment fragment, string tag, ViewGroup container)
        {
            lock (fragments)
                fragments.Add(fragment);
            fragment.Tag = tag;
            fragment.FragmentManager = this;
            // Unlike AndroidX, where adding goes through a transaction that the manager commits
            // later, this stub calls OnCreate and OnCreateView at once on the calling thread,
            // always with a null saved state.
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(Host), container, null);
            return fragment.View;
        }

        internal void Remove(Fragment fragment)
        {
            lock (fragments)
                fragments.Remove(fragment);
            fragment.FragmentManager = null;
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public string Tag { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentActivity Activity => FragmentManager?.Host;

        public Context Context => Activity;

        /// <summary>
        /// Outside a host this stub throws InvalidOperationException, where AndroidX throws
        /// IllegalStateException.
        /// </summary>
        public Android.Content.Res.Resources Resources => (Context ?? throw new InvalidOperationException($"Fragment {GetType().Name} not attached to a context.")).Resources;

        public View View { get; internal set; }

        public bool IsAdded => FragmentManager != null;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }
    }

    /// <summary>A fragment shown in its own dialog.</summary>
    public class DialogFragment : Fragment
    {
        bool cancelable = true;

        public Android.App.Dialog Dialog { get; private set; }

        public int Theme { get; private set; }

        public bool Cancelable
        {
            get => cancelable;
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// The style argument is ignored here, while AndroidX also applies it to the dialog's
        /// window, for example to drop its title.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Context, Theme);

        /// <summary>Adds the fragment to the manager and shows its dialog (on the main thread), with the fragment's view as content.</summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            void Run()
            {
                Tag = tag;
                FragmentManager = manager;
                Dialog = OnCreateDialog(null);
                var view = manager.Add(this, tag, null);
                if (view != null)
                    Dialog.SetContentView(view);
                Dialog.SetCancelable(cancelable);
                var dialog = Dialog;
                dialog.CancelEvent += (s, e) => OnCancel(dialog);
                dialog.DismissEvent += (s, e) =>
                {
                    if (FragmentManager == null)
                        return;
                    manager.Remove(this);
                    OnDismiss(dialog);
                };
                dialog.Show();
            }
            if (Looper.MainLooper.IsCurrentThread)
                Run();
            else
                new Handler(Looper.MainLooper).Post(Run);
        }

        public virtual void Dismiss() => Dialog?.Dismiss();

        public virtual void OnDismiss(Android.Content.IDialogInterface dialog)
        {
        }

        public virtual void OnCancel(Android.Content.IDialogInterface dialog)
        {
        }
    }

    /// <summary>A pager adapter whose pages are fragments; every page's fragment is added when the pager populates.</summary>
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        readonly FragmentManager fragmentManager;

        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior)
        {
            fragmentManager = fm;
            Behavior = behavior;
        }

        /// <summary>
        /// This stub only stores the value and does not let it limit which page's fragment is
        /// resumed, as AndroidX does.
        /// </summary>
        public int Behavior { get; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            var view = fragmentManager.Add(fragment, null, container);
            if (view != null)
                container.AddView(view);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // Unlike AndroidX, this stub saves no fragment state when a page is destroyed.
            var fragment = (Fragment)@object;
            if (fragment.View != null)
                container.RemoveView(fragment.View);
            fragmentManager.Remove(fragment);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;
    }
}
