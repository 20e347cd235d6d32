namespace BrateTix
{
    public enum BackupErrorCode
    {
        // Custom error codes
        ShadowCopyRequired = 512
    }
}
