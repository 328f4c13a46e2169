// Stand-in for Android.Gms.Tasks (Google Play services tasks): a task that is already complete, whose listeners
// are called on the main thread, as the library calls them.
using Android.OS;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : Android.Runtime.IJavaObject
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public bool IsSuccessful => true;

        public Java.Lang.Object Result { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
