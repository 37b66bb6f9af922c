namespace Battlehub.UIControls
{
    /// <summary>
    /// Parameterless void callback signature, so handlers receive no data with the call.
    /// </summary>
    public delegate void RectTransformChanged();
}
