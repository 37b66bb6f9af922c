namespace Platinio.TweenEngine
{
    /// <summary>
    /// Which Unity update loop drives tweens.
    /// </summary>
    public enum UpdateMode
    {
        Update,//using normal update
        LateUpdate,//using normal late update
        FixedUpdate,//using fixed update
    }
}
