/*
 * Enrollment states numbered from one, so an unassigned field's zero names no member.
 */
namespace OBRIVIK.MOB.APP.WALLET.Enums
{
    public enum EnrollmentStatus
    {
        None = 1,
        NoEnrolled = 2,
        InProccess = 3,
        Enrolled = 4,
        Blocked = 5,
        Expired = 6
    }
}
