namespace WDUtilities
{
    /// <summary>
    /// What is to be done with a backup item.
    /// </summary>
    public enum ItemOp
    {
        opCopyIfNewer,
        Backup,
        Modify,
        Delete,
    }
}
