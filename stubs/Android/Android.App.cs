// Stand-in for Android.App (Mono.Android): placeholder until the device stand-in fills it.
namespace Android.App
{
    public class Application
    {
    }
}
