/*
 * Input field states; Ok, Default, Entering and Empty alias Success, Inactive and Focused.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum EntryState
    {
        Inactive,
        Focused,
        Error,
        Success,
        Disabled,
        Ok = Success,
        Default = Inactive,
        Entering = Focused,
        Empty = Inactive
    }
}
