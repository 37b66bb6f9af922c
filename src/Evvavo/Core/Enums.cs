namespace Evvavo
{
    /// <summary>
    /// Where the project runs. Names the callers use for one mode share its value: the desktop
    /// (editor and player) is DesktopEditor, VR is VR, AR is AR.
    /// </summary>
    public enum PlatformMode
    {
        DesktopEditor,
        Editor = DesktopEditor,
        Desktop = DesktopEditor,
        VrDesktop = DesktopEditor,
        VR,
        Vr = VR,
        OpenVR = VR,
        VrPlay = VR,
        AR,
        Augmented = AR,
        NettleDesk,
        MR,
        Audience,
        Spectator,
        TabletVr,
        ComputerVr,
        VrEditor,
    }

    /// <summary>
    /// What the user does with the scene: edit it, or play it started from the editor.
    /// </summary>
    public enum GameMode
    {
        Edit,
        Editor = Edit,
        GamePlay = Edit,
        Stand = Edit,
        Play,
        Development = Play,
        None,
        Default,
        Simulation,
        Replay,
    }

    /// <summary>
    /// How the application was started: as the editor or as a player of a project.
    /// </summary>
    public enum ExecutionMode { Editor, Player }

    public enum ErrorCodes { ExceptionOccurredOnSaving = 1001 }

    public enum Feature
    {
        PlayMode,
        VrPlayMode,
        XR = VrPlayMode,
        Virtual = VrPlayMode,
        ARMode,
        Augmented = ARMode,
        NettleDesk,
    }
}

namespace Evvavo.Data.ServerData
{
    public enum ResourceRequestType { Image, Model, Bundle = Model, Audio, Video, File }
}

namespace Evvavo.XR
{
    public enum VignetteType { Off, Weak, Medium, Strong }
}
