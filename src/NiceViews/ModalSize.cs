namespace NiceViews
{
    /// <summary>
    /// Width or height of a modal dialog as a share of the screen; CUSTOM uses the dialog's own
    /// custom width or height. ModalDialog.ScaleBySize gives the share of each size; a size it
    /// has no case for takes the full length.
    /// </summary>
    public enum ModalSize
    {
        TINY,
        XSMALL,
        SMALL,
        MEDIUM,
        XMEDIUM,
        LARGE,
        ALMOST_FULL,
        FULL,
        CUSTOM
    }
}
