using System;
using System.CodeDom;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Rotates a snapshot of the parent panel over a snapshot of its new content, then removes itself.
/// It is driven by a timer, so construction starts the animation at once.
/// </summary>
public class Transition
{
    Control theParentPanel;
    Control theChildPanel;

    private Image theInitialImage;
    private Image theFinalImage;
    /// <summary>
    /// This the PictureBox that is used to animate transition using old parent panel image
    /// </summary>
    PictureBox theImageViewer;

    /// <summary>
    /// The update ticks watcher
    /// </summary>
    Timer theTicksWatcher;
    /// <summary>
    /// updateInterval, in miliseconds
    /// </summary>
    int updateInterval = 50;

    /// <summary>
    /// The initial velocity, treated as a Physics Body in Motion.
    /// </summary>
    float theInitialVelocity = 100;
    /// <summary>
    /// The current rotation angle
    /// </summary>
    float rotationAngle;
    /// <summary>
    /// 1 for clockwise and -1 for counterclockwise
    /// </summary>
    float direction;

    float theTotalDistance;
    /// <summary>
    /// Total time of rotation in seconds
    /// </summary>
    float theTotalTime;
    /// <summary>
    /// the actual elapsed time in seconds
    /// </summary>
    float actualElapsedTime;
    /// <summary>
    /// The graphics used to draw the current frame
    /// </summary>
    Graphics theAnimationGraph;

    /// <summary>
    /// The acceleration term of the motion
    /// </summary>
    private float attachedForce = 100f;

    float theFinalVelocity;


    /// <summary>
    /// Event handler for Transition completed (animation). Add your routines as an event handler to perform actions on special cases
    /// </summary>
    /// <param name="parentPanel">parentPanel</param>
    /// <param name="childPanel">childPanel</param>
    /// <param name="extraData">extraData</param>

    public delegate void OnStartEndHandler(Control parentPanel, Control childPanel, object extraData);
    /// <summary>
    /// Event handler for Transition onMoving (rotation).
    /// </summary>
    /// <param name="parentPanel"></param>
    /// <param name="childPanel"></param>
    /// <param name="extraData"></param>
    /// <returns></returns>
    public delegate Boolean OnMovingHandler(Control parentPanel, Control childPanel, object extraData);


    /// <summary>
    /// A pointer to OnStart user's event handler
    /// </summary>
    public OnStartEndHandler theStartHandler;
    /// <summary>
    /// A pointer to OnStop user's event handler
    /// </summary>
    public OnStartEndHandler theStopHandler;
    /// <summary>
    /// A pointer to onMoving user'd event hanler.
    /// </summary>
    public OnMovingHandler theMovingHandler;
    /// <summary>
    /// Possible styles (in the future)
    /// </summary>
    public enum Style { ROTATE };

    /// <summary>
    /// The animation consctructor. 
    /// </summary>
    /// <param name="parentPanel"></param>
    /// <param name="childPanel"></param>
    /// <param name="direction"></param>
    /// <param name="onStart"></param>
    /// <param name="onMoving"></param>
    /// <param name="onStop"></param>
    /// <param name="totalDistance"></param>
    /// <param name="totalTime"></param>
    /// <param name="initialImage"></param>
    public Transition(Control parentPanel, Control childPanel, float direction = 1, 
        OnStartEndHandler onStart = null, OnMovingHandler onMoving = null, OnStartEndHandler onStop = null, 
        float totalDistance = 100, float totalTime = 0.3f, Image initialImage = null)
    {
        if (initialImage == null)
        {
            theInitialImage = CustomGraphics.ExtractImage(parentPanel);
        }
        else
        {
            theInitialImage = initialImage;
        }
        this.direction = direction;
        theTotalDistance = totalDistance;
        theTotalTime = totalTime;

        // theFinalVelocity is never assigned and stays 0, so the initial velocity is 2 * distance
        // / time. For 100 and 0.3 s that is about 666.7.
        theInitialVelocity = ComputeInitialVelocity(totalDistance, totalTime, theFinalVelocity);
        // With final velocity 0 the acceleration is -v0 / t, about -2222 for the defaults, so the
        // motion slows to rest at exactly the total distance.
        attachedForce = ComputeAcceleration(totalDistance, totalTime, theFinalVelocity);
        theStartHandler = onStart;
        theStopHandler = onStop;
        theMovingHandler = onMoving;
        theParentPanel = parentPanel;
        theChildPanel = childPanel;

        Control parentOfParent = parentPanel.Parent;
        theImageViewer = new PictureBox();
        //If there is an error with image zooming, resize this picture pannel the same as the parent!
        theImageViewer.Width = parentPanel.Width;
        theImageViewer.Height = parentPanel.Height;
        theImageViewer.Top = parentPanel.Top;
        theImageViewer.Left = parentPanel.Left;
        theImageViewer.BackgroundImage = theInitialImage;
        theImageViewer.Visible = true;
        // The snapshot is added to the grandparent at the parent's bounds so it covers the parent
        // while the parent's content is swapped.
        parentOfParent.Controls.Add(theImageViewer);
        theImageViewer.BringToFront();
        //We won't require image position adjustment
        theImageViewer.SizeMode = PictureBoxSizeMode.Normal;
        theImageViewer.Image = theInitialImage;
        if (onStart == null)
        {
            // With no start handler the parent's content is replaced by the child. A start handler
            // takes over that swap entirely.
            parentPanel.Controls.Clear();
            parentPanel.Controls.Add(childPanel);
        }
        else
        {
            onStart(parentPanel, childPanel, null);
        }
        // Taken after the swap, so it captures the new content that shows under the rotating old
        // snapshot.
        theFinalImage = CustomGraphics.ExtractImage(parentPanel);
        theTicksWatcher = new Timer();
        theTicksWatcher.Interval = updateInterval;
        theTicksWatcher.Tick += TimeToMove;
        theTicksWatcher.Enabled = true;
    }
    /// <summary>
    /// thee handler for update ticks 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void TimeToMove(object sender, EventArgs e)
    {
        // The timer is stopped while a frame is drawn, so slow drawing never queues overlapping
        // ticks.
        theTicksWatcher.Enabled = false;
        // Ends once the angle reaches the total distance in either direction, or the total time
        // has elapsed. The stop handler runs inside Dispose.
        if (Math.Abs (rotationAngle) >= theTotalDistance || actualElapsedTime >= theTotalTime)
        {
            Dispose();
            return;
        }
        //advance the elapsed time
        actualElapsedTime += updateInterval / 1000f;
        // Clamps elapsed seconds by the total time.
        actualElapsedTime = Math.Min(actualElapsedTime, theTotalTime);

        //The acceleration equation, to improve smoothness
        float updatedPositionVariance = theInitialVelocity * actualElapsedTime + 0.5f * actualElapsedTime * actualElapsedTime * attachedForce;
        rotationAngle = direction * updatedPositionVariance;

        //The graphic canvas
        Image cloneImage = (Image)theFinalImage.Clone();
        theAnimationGraph = Graphics.FromImage(cloneImage);
        CustomGraphics.RotateGraphics(theAnimationGraph, theInitialImage, rotationAngle, new Point(0, 0));
        theImageViewer.Image = cloneImage;
        theTicksWatcher.Enabled = true;
    }

    /// <summary>
    /// Hleper to calcumate initial velocity
    /// </summary>
    /// <param name="totalDistance"></param>
    /// <param name="totalTime"></param>
    /// <param name="finalVelocity"></param>
    /// <returns></returns>
    public static float ComputeInitialVelocity(float totalDistance, float totalTime, float finalVelocity = 0)
    {
        // Average speed times two is the start speed of a uniform slowdown to zero: d = v0 * t /
        // 2.
        float iv = 2 * totalDistance / totalTime;
        return Math.Abs(finalVelocity - iv);
    }
    /// <summary>
    /// Helper to compute the acceleration term
    /// </summary>
    /// <param name="totalDistance"></param>
    /// <param name="totalTime"></param>
    /// <param name="finalVelocity"></param>
    /// <returns></returns>
    public static float ComputeAcceleration(float totalDistance, float totalTime, float finalVelocity = 0)
    {
        float iv = ComputeInitialVelocity(totalDistance, totalTime, finalVelocity);
        // Constant acceleration from v0 to finalVelocity over totalTime.
        return (finalVelocity - iv) / totalTime;
    }
    /// <summary>
    /// Cleanup and components disposal
    /// </summary>
    public void Dispose()
    {
        // The stop handler runs before disposal, while the panels and images are still usable.
        if (theStopHandler != null)
        {
            theStopHandler(theParentPanel, theChildPanel, null);
        }
        theTicksWatcher.Enabled = false;
        theTicksWatcher.Dispose();
        theInitialImage.Dispose();
        theFinalImage.Dispose();
        // The graphics object is created only on the first tick, so it exists only after at least
        // one frame has run.
        theAnimationGraph.Dispose();
        theImageViewer.Dispose();       
    }
    
}
