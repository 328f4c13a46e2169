// Stand-in for AndroidX.Activity (Xamarin.AndroidX.Activity): the base activity of the AndroidX libraries. It
// knows when it is resumed, so views of its window (the Lottie view) can wait for that.
using System;
using System.Collections.Generic;
using Android.OS;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
        readonly List<Action> whenResumed = new List<Action>();

        /// <summary>Between OnResume and OnPause.</summary>
        internal bool IsResumedState { get; private set; }

        protected override void OnResume()
        {
            base.OnResume();
            IsResumedState = true;
            var actions = whenResumed.ToArray();
            whenResumed.Clear();
            var main = new Handler(Looper.MainLooper);
            foreach (var action in actions)
                main.Post(action);
        }

        protected override void OnPause()
        {
            base.OnPause();
            IsResumedState = false;
        }

        /// <summary>Runs the action on the main thread once the activity has resumed (at once when it is).</summary>
        internal void WhenResumed(Action action)
        {
            if (IsResumedState)
                new Handler(Looper.MainLooper).Post(action);
            else
                whenResumed.Add(action);
        }
    }
}
