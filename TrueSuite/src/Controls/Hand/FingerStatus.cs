namespace TrueSuite.Controls.Hand
{
    /// <summary>
    /// Enrolment state of a finger. Deleting is an enrolled finger waiting for the click that
    /// confirms its removal.
    /// </summary>
    public enum FingerStatus
    {
        FingerUnenrolled,
        FingerEnrolling,
        FingerEnrolled,
        FingerDeleting
    }
}
