/*
 * Declares the two sides of the contract between the host and its components. IComponentInterface
 * is what a component exposes to the host, and IMainForm is what the host exposes back. Components
 * are addressed by Guid tags. Messages travel through RelayMessage, which takes sender and
 * destination Guids, and ReceiveMessage, which takes a class name; both return a
 * ComponentMessageResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaviLor.Dashboard.Components
{
    /// <summary>
    /// Accepted is the first member and has underlying value 0, so a default-initialized result
    /// reads as Accepted.
    /// </summary>
    public enum ComponentMessageResult
    {
        Accepted,
        NotAcceptedUnknownMessage,
        NotAcceptedUnknownSender,
        NotAcceptedInvalidMessage,
        NotAcceptedMaliciousSender,
        NotAcceptedNotAcceptingMessages,
        NotDeliveredCouldNotFindDestination,
        NotDeliveredMessagingDisallowed,
        NotDeliveredMessagingDisallowedYourComponent
    }

    public interface IComponentInterface
    {
        // v1 items
        Control Parent
        {
            get;
            set;
        }

        bool Closed
        {
            get;
            set;
        }

        /// <summary>
        /// These members are setter-only, so the host can push these flags but cannot read them
        /// back through the interface; implementers must keep their own copies.
        /// </summary>
        bool SuppressContainerCalls
        {
            set;
        }

        bool IsDesigning
        {
            set;
        }

        bool AllowPinning
        {
            set;
        }

        /// <summary>
        /// BeingDragged is get-only, so only the component itself decides when it reports a drag in
        /// progress.
        /// </summary>
        bool BeingDragged { get; }
        bool CanMove { get; set; }
        bool MiniMode { get; set; }
        /// <summary>
        /// Typed Object to match ComponentIconAttribute.Value, which yields either a Bitmap or an
        /// Icon.
        /// </summary>
        Object ComponentIcon { get; }
        IntPtr Handle { get; }
        int Top { get; set; }
        int Left { get; set; }
        int Height { get; set; }
        int Width { get; set; }
        /// <summary>
        /// This Guid is the identifier that IMainForm methods take as nComponent, Tag or
        /// componentTag.
        /// </summary>
        Guid Tag { get; set; }
        int LastHeight { get; set; }
        int InitialHeight { get; set; }
        Color ComponentTextColor { get; set; }
        Color ComponentTitleColor { get; set; }
        Color ComponentTextHighlight { get; set; }
        Font ComponentFont { get; set; }
        string ComponentTitle { get; set; }
        string ScreenSide { get; set; }
        /// <summary>
        /// A string here, distinct from the PinLocation type that IMainForm.PinComponent takes.
        /// </summary>
        string PinLocation { get; set; }
        string ComponentMainFile { get; set; }

        void CreateComponentMenu();
        void ClosingComponent();
        void InitializeControl();
        void ComponentInstalled();
        void ShowPreferences();
        void SwitchingSide();
        void SuspendComponent();
        void ResumeComponent();
        void CheckThemeElements();
        void ComponentMinimized();
        void ComponentMaximized();
        void Show();
        void Hide();
        void Dispose();
        void Invalidate();
        void DrawDragLocation(int nPosition);
        void ClearDragLocation();
        void FullComponentShowing();
        void FullComponentHiding();
        void MergeOldMenu();
        /// <summary>
        /// The sender is named by a class-name string here, whereas RelayMessage identifies
        /// components by Guid.
        /// </summary>
        ComponentMessageResult ReceiveMessage(string ComponentClass, ComponentMessage message);

        /// <summary>
        /// Theme bitmaps are setter-only: the host assigns them, and a component cannot query the
        /// current ones through this interface.
        /// </summary>
        Bitmap V2BmpMainBackground
        {
            set;
        }
        Bitmap V2BmpComponentBackground
        {
            set;
        }
        Bitmap V2BmpComponentTitleBar
        {
            set;
        }
        Bitmap V2BmpMinimizeButton
        {
            set;
        }
        Bitmap V2BmpMaximizeButton
        {
            set;
        }
        Bitmap V2BmpMinimizeButtonDown
        {
            set;
        }
        Bitmap V2BmpMaximizeButtonDown
        {
            set;
        }
        Bitmap V2BmpMinimizeButtonHighlight
        {
            set;
        }
        Bitmap V2BmpMaximizeButtonHighlight
        {
            set;
        }
    }

    /// <summary>
    /// Callbacks into the host; many of them take the caller's Guid tag so the host knows which
    /// component is acting.
    /// </summary>
    public interface IMainForm
    {
        void ComponentResize(Guid nComponent);
        void ComponentPrefs(Guid nComponent);
        void RemoveSingleComponent(Guid componentTag);
        void ComponentDragged(Guid ComponentTag, Guid ComponentTagDraggedOnto);
        void ChangeTheme();
        void SwitchSide(string ScreenSide);
        void RestoreWindow();
        ComponentMessageResult RelayMessage(Guid nSender, Guid nTag, ComponentMessage message);
        /// <summary>
        /// Looks up a component by class name and returns an int, not a Guid tag.
        /// </summary>
        int FindComponent(string ComponentClass);
        void HaltAutoHide();
        void ResumeAutoHide();
        /// <summary>
        /// The four overloads differ only in how many string parameters, from three down to none,
        /// follow Message.
        /// </summary>
        void ContainerMessage(string Message, string Param1, string Param2, string Param3);
        void ContainerMessage(string Message, string Param1, string Param2);
        void ContainerMessage(string Message, string Param1);
        void ContainerMessage(string Message);
        void ComponentResizeDone();
        void ScrollWheelMoved(int nDelta);
        void PinComponent(IComponentInterface objComponent, PinLocation location);
        void UnpinComponent(IComponentInterface objComponent);
        void ComponentMaximized(Guid Tag);
        void ComponentMinimized(Guid Tag);
        /// <summary>
        /// Unlike the Guid-based notifications, this one takes its tag as a string and returns a
        /// bool.
        /// </summary>
        bool ComponentStoppedMoving(string Tag, int Left, int Top);
        void ComponentDragging(Guid Tag);
        void ComponentDragCheck(Point ScreenLocation);
        void StopAllMovement();
        void ResumeAllMovement();
        /// <summary>
        /// Takes a message number as an int.
        /// </summary>
        void RegisterWindowsMessageNotification(int MessageNumber);
    }
}
