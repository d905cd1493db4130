using System.Collections.Generic;
using UnityEngine;

/**
 * Allows you to configure different functional parts of a juice as well as
 * setting callbacks for whenever something happens. API is fluent so can be
 * chained.
 */
public class SelneVioOptions
{
    // The delay before jucie event should happen for the first time. Note that
    // the delayLoop will still apply after this delay completes upon every loop.
    // This is optional and default is 0.
    public float delay = 0;

    // The delay before juice event should go into its ending function.
    public float delayEnd = 0;

    // The delay between each time the juice event happens. This is optional
    // and default is 0.
    public float delayLoop = 0;

    // The function that creates the delay between junction functions. This may
    // be used to create dynamic delays.
    public SelneVioDelayLoopFunction delayLoopFunction = null;
    /// <summary>
    /// Receives the loop count and returns the delay for that loop. Because this is a separate
    /// field, setting it does not clear the fixed delayLoop value.
    /// </summary>
    public delegate float SelneVioDelayLoopFunction(int loopCount);

    // The time that the juice event takes before it is finished. This is
    // required for any juice event to function.
    public float time = 0;

    // The loop type of the juice event. Used to describe and control looping.
    // Default is RunOnce.
    public int loops = -1;
    /// <summary>
    /// The default is RunOnce, yet loops starts at -1. Only RunOnce() sets the two fields so that
    /// they agree.
    /// </summary>
    public SelneVioLoopType loopType = SelneVioLoopType.RunOnce;

    // Various callbacks for events that occur during the juice event timeline.
    public SelneVio.JuiceCallback callbackDelay = null;
    /// <summary>
    /// Each callback field starts as null. The Callback* methods combine handlers into it with +=,
    /// so the same field can end up calling several handlers.
    /// </summary>
    public SelneVio.JuiceCallback callbackDelayEnd = null;
    public SelneVio.JuiceCallback callbackEnd = null;
    public SelneVio.JuiceCallback callbackStopped = null;
    public SelneVio.JuiceCallback callbackStart = null;
    public SelneVio.JuiceCallback callbackLoop = null;
    /// <summary>
    /// These are replaced, not combined: each call to PauseOn or CancelOn overwrites the previous
    /// function.
    /// </summary>
    public SelneVio.JuiceBoolFunction pauseOn = null;
    public SelneVio.JuiceBoolFunction cancelOn = null;

    // The tween function that describes how to get from 0 to 1 percent of the
    // juice event. Default is linear.
    public SelneVio.JuiceTween tween = SelneVio.TweenLinear;

    // Whether all other juice events should be stopped of all the juice events
    // or ones with a specific identifier causing this.
    public bool stopAllJuices = false;
    /// <summary>
    /// A null value here is kept by Stop(), which sets only the flag. Stop(string) and
    /// Single(string) fill it in.
    /// </summary>
    public string stopIdentifier = null;

    // Whether all other juice events should be skipped to the end of time or
    // ones with a specific identifier causing this.
    public bool skipAllJuices = false;
    /// <summary>
    /// This is kept null by Skip(), which sets only the flag. Skip(string) fills it in.
    /// </summary>
    public string skipIdentifier = null;

    // Whether the juice event should run in world space or local space. Default
    // is world space.
    public Space space = Space.World;

    // The functions that activates the time to be delta time or FixedUpdate or
    // unscaled delta time
    public SelneVio.JuiceTime timeFunction = SelneVio.DefaultTimeDelta;

    // The function that activates when to run the update callback which could be
    // either FixedUpdate or just delta time.
    public SelneVio.JuiceWait wait = SelneVio.WaitDelta;

    // Any extra juice to perform for this juice event
    public SelneVio.JuiceFunction extraJuice = null;

    // Identifier to allow you to search for certain juices in the system
    public string identifier = null;

    // Curve for tweening, only used when tween function is set to custom curve
    public AnimationCurve curve = null;

    // events ========
    public List<SelneVioEvent> events = null;

    /**
	 * Will reset all properties in the options instance.
	 */
    public SelneVioOptions()
    {
        // reset everything
        this.delay = 0;
        // These assignments repeat the field initializers. Fields not listed here, such as
        // delayLoopFunction, callbackDelayEnd, events, identifier and curve, get their values from
        // their initializers only.
        this.delayEnd = 0;
        this.delayLoop = 0;
        this.time = 0;
        this.loops = -1;
        this.loopType = SelneVioLoopType.RunOnce;
        this.callbackDelay = null;
        this.callbackEnd = null;
        this.callbackStopped = null;
        this.callbackStart = null;
        this.callbackLoop = null;
        this.tween = SelneVio.TweenLinear;
        this.stopAllJuices = false;
        this.stopIdentifier = null;
        this.skipAllJuices = false;
        this.skipIdentifier = null;
        this.pauseOn = null;
        this.cancelOn = null;
        this.space = Space.World;
        this.timeFunction = SelneVio.DefaultTimeDelta;
        this.wait = SelneVio.WaitDelta;
        this.extraJuice = null;
    }

    /**
	 * Sets the time that it takes before the juice starts processing.
	 */
    public SelneVioOptions Delay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /**
	 * Sets the time that it takes before the juice ends and ends its processing.
	 */
    public SelneVioOptions DelayEnd(float delayEnd)
    {
        this.delayEnd = delayEnd;
        return this;
    }

    /**
	 * Sets the time that it takes between each loop of the juice running to
	 * create pauses between each loop.
	 */
    public SelneVioOptions DelayLoop(float delayLoop)
    {
        this.delayLoop = delayLoop;
        return this;
    }

    /**
	 * Sets a function that returns the delay between each loop to create
	 * dynamic delays.
	 */
    public SelneVioOptions DelayLoop(SelneVioDelayLoopFunction delayLoopFunction)
    {
        this.delayLoopFunction = delayLoopFunction;
        return this;
    }

    /**
	 * Sets the callback for when the juice is delayed starting
	 */
    public SelneVioOptions CallbackDelay(SelneVio.JuiceCallback callback)
    {
        // Calling += on a null delegate yields the handler alone. Calling it again appends, so
        // registering the same handler twice makes it run twice on every invocation.
        this.callbackDelay += callback;
        return this;
    }

    /**
	 * Sets the callback for when the juice is looping
	 */
    public SelneVioOptions CallbackLoop(SelneVio.JuiceCallback callback)
    {
        // The handler is appended, not replaced, just as with callbackDelay.
        this.callbackLoop += callback;
        return this;
    }

    /**
	 * Sets the callback for when the juice is ending
	 */
    public SelneVioOptions CallbackEnd(SelneVio.JuiceCallback callback)
    {
        // The handler is appended, not replaced. Every handler registered so far stays attached.
        this.callbackEnd += callback;
        return this;
    }

    /**
	 * Sets the callback for when the juice is delayed at the end of the juice
	 */
    public SelneVioOptions CallbackDelayEnd(SelneVio.JuiceCallback callback)
    {
        // This field is not reset in the constructor. It relies on its null initializer.
        this.callbackDelayEnd += callback;
        return this;
    }

    /**
	 * Sets the callback for when the juice is starting
	 */
    public SelneVioOptions CallbackStart(SelneVio.JuiceCallback callback)
    {
        // The handler is appended to any start handlers already registered.
        this.callbackStart += callback;
        return this;
    }

    /**
	 * Sets the callback for when the juice is stopping
	 */
    public SelneVioOptions CallbackStopped(SelneVio.JuiceCallback callback)
    {
        // The handler is appended to any stopped handlers already registered.
        this.callbackStopped += callback;
        return this;
    }

    /**
	 * Sets the function to run extra juice for the juice event
	 */
    public SelneVioOptions ExtraJuice(SelneVio.JuiceFunction juice)
    {
        // The juice functions accumulate. Every function added here stays in the delegate, in the
        // order it was added.
        this.extraJuice += juice;
        return this;
    }

    /**
	 * Sets a function to happen anywhere during the juice event timeline.
	 * This is using relative timing meaning if this juice event is looped then it
	 * will be relative to all of the juice events time. So a juice event with a
	 * time at 0.5s can be time at 5.5s if already looped 5 times.
	 */
    public SelneVioOptions EventRelative(float eventTime, SelneVio.JuiceCallback callback)
    {
        // The list is created on the first event only, so an options object with no events keeps
        // events as null.
        if (this.events == null)
        {
            this.events = new List<SelneVioEvent>();
        }

        // The false argument marks this event as relative to the overall timeline. Events are
        // stored in call order, and duplicates with the same time are kept.
        this.events.Add(new SelneVioEvent(eventTime, callback, false));
        return this;
    }

    /**
	 * Sets a function to happen anywhere during the juice event timeline.
	 * This is using absolute timing so each loop of this juice will fire an
	 * event at the exact same time. So a juice event with a
	 * time at 0.5s will fire at 0.5s no matter how many times it is looped.
	 */
    public SelneVioOptions EventAbsolute(float eventTime, SelneVio.JuiceCallback callback)
    {
        if (this.events == null)
        {
            // The list is created lazily here too, so whichever Event* method is called first
            // allocates it.
            this.events = new List<SelneVioEvent>();
        }

        // The true argument marks this event as absolute, so it repeats at the same time within
        // each loop.
        this.events.Add(new SelneVioEvent(eventTime, callback, true));
        return this;
    }

    /**
	 * This will allow you to identify your juice event and later find it for
	 * other juice events or if you need to stop it.
	 */
    public SelneVioOptions Identifier(string identifier)
    {
        this.identifier = identifier;
        return this;
    }

    /**
	 * Used to signify that other juice events should be stopped except the
	 * current one you are using.
	 */
    public SelneVioOptions Stop()
    {
        this.stopAllJuices = true;
        return this;
    }

    /**
	 * Used to signify that other juice events should be stopped if they have
	 * an identifier that is the same. This allows you to control which juice
	 * events are stopped.
	 */
    public SelneVioOptions Stop(string identifier)
    {
        // The stop flag is set together with the identifier, so the identifier is only meaningful
        // while stopAllJuices is true.
        this.stopAllJuices = true;
        this.stopIdentifier = identifier;
        return this;
    }

    /**
	 * Used to signify that only one juice event with a certain identifier is
	 * used at a time. If you switch juices to a new one with a different value
	 * then it will stop the old. Otherwise the juices with the same identifier
	 * will replace each other.
	 */
    public SelneVioOptions Single(string identifier)
    {
        // The same string becomes both this juice's identifier and the stop target. As a result,
        // starting another Single juice with that string stops this one.
        this.identifier = identifier;
        this.stopAllJuices = true;
        this.stopIdentifier = identifier;
        return this;
    }

    /**
	 * Used to signify that all other juice events should be instantly skipped
	 * to the end.
	 */
    public SelneVioOptions Skip()
    {
        // Only the flag is set. Any skipIdentifier already set by Skip(string) is left as it was.
        this.skipAllJuices = true;
        return this;
    }

    /**
	 * Used to signify that all other juice events with the same identifier should
	 * be instantly skipped to the end.
	 */
    public SelneVioOptions Skip(string identifier)
    {
        // The flag and the identifier are set together, just as in Stop(string).
        this.skipAllJuices = true;
        this.skipIdentifier = identifier;
        return this;
    }

    /**
	 * Allows you to cancel an active juice event based on a call back return.
	 */
    public SelneVioOptions CancelOn(SelneVio.JuiceBoolFunction cancelOn)
    {
        // This replaces any earlier cancel function. It does not combine with it.
        this.cancelOn = cancelOn;
        return this;
    }

    /**
	 * Allows you to pause an active juice event based on a call back return.
	 * When this function returns true, the juice event is paused. Return
	 * false to return to playing.
	 */
    public SelneVioOptions PauseOn(SelneVio.JuiceBoolFunction pauseOn)
    {
        // This replaces any earlier pause function.
        this.pauseOn = pauseOn;
        return this;
    }

    /**
     * Sets the juice event to run in a linear loop starting from 0 to 1 and then
     * back to 0 to 1 in an infinite loop.
     */
    public SelneVioOptions Loop()
    {
        // The loop count is not touched, so it stays at whatever was set before. That is -1 by
        // default.
        this.loopType = SelneVioLoopType.Loop;
        return this;
    }

    /**
     * Sets the juice event to run in a bouncing fashion meaning it goes between
     * 0 to 1, then again from 1 back to 0, and this is done in an infinite loop.
     */
    public SelneVioOptions PingPong()
    {
        this.loopType = SelneVioLoopType.PingPong;
        return this;
    }

    /**
     * Sets the juice event to loop but with a certain amount of loops. So if you
     * set to 0 it only runs once. But if you specify a loop number it will run
     * as many times as then number count. -1 is infinite.
     */
    public SelneVioOptions Loop(int loops)
    {
        this.loopType = SelneVioLoopType.Loop;
        // Both fields are written here. Calling Loop() afterwards keeps this count.
        this.loops = loops;
        return this;
    }

    /**
     * Sets the juice event to ping pong but with a certain amount of loops. So if you
     * set to 0 it only runs once. But if you specify a loop number it will run
     * as many times as then number count.
     */
    public SelneVioOptions PingPong(int loops)
    {
        this.loopType = SelneVioLoopType.PingPong;
        // Both fields are written here. Calling PingPong() afterwards keeps this count.
        this.loops = loops;
        return this;
    }

    /**
     * Sets the juice event to not loop and only run once. This looptype also sets
     * loops to 0.
     */
    public SelneVioOptions RunOnce()
    {
        this.loopType = SelneVioLoopType.RunOnce;
        // The count is forced to 0 here so that it agrees with the RunOnce type. The constructor
        // leaves it at -1.
        this.loops = 0;
        return this;
    }

    /**
     * Sets the default linear tweening function
     */
    public SelneVioOptions ClearTween()
    {
        // Plain assignment drops every tween that was combined with += before this call.
        this.tween = SelneVio.TweenLinear;
        return this;
    }

    /**
     * Sets a custom tweening function
     */
    public SelneVioOptions Tween(SelneVio.JuiceTween tween)
    {
        // Plain assignment replaces the whole tween delegate, including anything added with +=.
        this.tween = tween;
        return this;
    }

    /**
     * Sets the tweening function to be linear
     */
    public SelneVioOptions TweenLinear()
    {
        // This appends to the existing tween rather than replacing it, and the default tween is
        // already TweenLinear. Every combined function still runs, and when a delegate with
        // several functions returns a value, the caller receives the last function's result. Use
        // Tween(...) or ClearTween() first to get exactly one function.
        this.tween += SelneVio.TweenLinear;
        return this;
    }

    /**
     * Sets the tweening function to be smooth step
     */
    public SelneVioOptions TweenSmoothStep()
    {
        // This appends rather than replaces, just as in TweenLinear(). The result seen by the
        // caller comes from the last function added.
        this.tween += SelneVio.TweenSmoothStep;
        return this;
    }

    /**
     * Sets the tweening function to be in back mode
     */
    public SelneVioOptions TweenBackIn()
    {
        this.tween += SelneVio.TweenBackIn;
        return this;
    }

    /**
     * Sets the tweening function to be out back mode
     */
    public SelneVioOptions TweenBackOut()
    {
        this.tween += SelneVio.TweenBackOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out back mode
     */
    public SelneVioOptions TweenBackInOut()
    {
        this.tween += SelneVio.TweenBackInOut;
        return this;
    }

    /**
     * Sets the tweening function to be out bounce mode
     */
    public SelneVioOptions TweenBounceOut()
    {
        this.tween += SelneVio.TweenBounceOut;
        return this;
    }

    /**
     * Sets the tweening function to be in bounce mode
     */
    public SelneVioOptions TweenBounceIn()
    {
        this.tween += SelneVio.TweenBounceIn;
        return this;
    }

    /**
     * Sets the tweening function to be in/out bounce mode
     */
    public SelneVioOptions TweenBounceInOut()
    {
        this.tween += SelneVio.TweenBounceInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in circ mode
     */
    public SelneVioOptions TweenCircIn()
    {
        this.tween += SelneVio.TweenCircIn;
        return this;
    }

    /**
     * Sets the tweening function to be out circ mode
     */
    public SelneVioOptions TweenCircOut()
    {
        this.tween += SelneVio.TweenCircOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out circ mode
     */
    public SelneVioOptions TweenCircInOut()
    {
        this.tween += SelneVio.TweenCircInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in cubic mode
     */
    public SelneVioOptions TweenCubicIn()
    {
        this.tween += SelneVio.TweenCubicIn;
        return this;
    }

    /**
     * Sets the tweening function to be out cubic mode
     */
    public SelneVioOptions TweenCubicOut()
    {
        this.tween += SelneVio.TweenCubicOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out cubic mode
     */
    public SelneVioOptions TweenCubicInOut()
    {
        this.tween += SelneVio.TweenCubicInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in elastic mode
     */
    public SelneVioOptions TweenElasticIn()
    {
        this.tween += SelneVio.TweenElasticIn;
        return this;
    }

    /**
     * Sets the tweening function to be out elastic mode
     */
    public SelneVioOptions TweenElasticOut()
    {
        this.tween += SelneVio.TweenElasticOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out elastic mode
     */
    public SelneVioOptions TweenElasticInOut()
    {
        this.tween += SelneVio.TweenElasticInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in expo mode
     */
    public SelneVioOptions TweenExpoIn()
    {
        this.tween += SelneVio.TweenExpoIn;
        return this;
    }

    /**
     * Sets the tweening function to be out expo mode
     */
    public SelneVioOptions TweenExpoOut()
    {
        this.tween += SelneVio.TweenExpoOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out expo mode
     */
    public SelneVioOptions TweenExpoInOut()
    {
        this.tween += SelneVio.TweenExpoInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in quad mode
     */
    public SelneVioOptions TweenQuadIn()
    {
        this.tween += SelneVio.TweenQuadIn;
        return this;
    }

    /**
     * Sets the tweening function to be out quad mode
     */
    public SelneVioOptions TweenQuadOut()
    {
        this.tween += SelneVio.TweenQuadOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out quad mode
     */
    public SelneVioOptions TweenQuadInOut()
    {
        this.tween += SelneVio.TweenQuadInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in quart mode
     */
    public SelneVioOptions TweenQuartIn()
    {
        this.tween += SelneVio.TweenQuartIn;
        return this;
    }

    /**
     * Sets the tweening function to be out quart mode
     */
    public SelneVioOptions TweenQuartOut()
    {
        this.tween += SelneVio.TweenQuartOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out quart mode
     */
    public SelneVioOptions TweenQuartInOut()
    {
        this.tween += SelneVio.TweenQuartInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in quint mode
     */
    public SelneVioOptions TweenQuintIn()
    {
        this.tween += SelneVio.TweenQuintIn;
        return this;
    }

    /**
     * Sets the tweening function to be out quint mode
     */
    public SelneVioOptions TweenQuintOut()
    {
        this.tween += SelneVio.TweenQuintOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out quint mode
     */
    public SelneVioOptions TweenQuintInOut()
    {
        this.tween += SelneVio.TweenQuintInOut;
        return this;
    }

    /**
     * Sets the tweening function to be in sine mode
     */
    public SelneVioOptions TweenSineIn()
    {
        this.tween += SelneVio.TweenSineIn;
        return this;
    }

    /**
     * Sets the tweening function to be out sine mode
     */
    public SelneVioOptions TweenSineOut()
    {
        this.tween += SelneVio.TweenSineOut;
        return this;
    }

    /**
     * Sets the tweening function to be in/out sine mode
     */
    public SelneVioOptions TweenSineInOut()
    {
        this.tween += SelneVio.TweenSineInOut;
        return this;
    }

    /**
     * Set a custom animation curve to be used for tweening. This allows
     * you to add any animation curve to your tweens.
     */
    public SelneVioOptions TweenAnimationCurve(AnimationCurve curve)
    {
        // The delegate is bound to this options instance, and TweenCurve reads the curve field
        // when it is invoked. So the curve assigned on the next line, or any later change to
        // curve, is what gets evaluated. It also makes no difference that the delegate is added
        // before the curve is set.
        this.tween += new SelneVio.JuiceTween(TweenCurve);
        this.curve = curve;
        return this;
    }

    /**
     * Set a custom animation curve to be used for tweening. This uses
     * the curve name so that some curves can be preset/pre-loaded in
     * the SelneVio curves for direct use.
     */
    public SelneVioOptions TweenAnimationCurve(string curveName)
    {
        // The looked-up curve is passed straight through. Whatever SelneVio.GetCurve returns for an
        // unknown name ends up in curve.
        this.TweenAnimationCurve(SelneVio.GetCurve(curveName));
        return this;
    }

    /**
     * Set a tween type to be used to lookup tweening functions from SelneVio
     * directly.
     * 
     * Select from:
     * 
     * TweenLinear
     * TweenSmoothStep
     * TweenBackIn
     * TweenBackOut
     * TweenBackInOut
     * TweenBounceOut
     * TweenBounceIn
     * TweenBounceInOut
     * TweenCircIn
     * TweenCircOut
     * TweenCircInOut
     * TweenCubicIn
     * TweenCubicOut
     * TweenCubicInOut
     * TweenElasticIn
     * TweenElasticOut
     * TweenElasticInOut
     * TweenExpoIn
     * TweenExpoOut
     * TweenExpoInOut
     * TweenQuadIn
     * TweenQuadOut
     * TweenQuadInOut
     * TweenQuartIn
     * TweenQuartOut
     * TweenQuartInOut
     * TweenQuintIn
     * TweenQuintOut
     * TweenQuintInOut
     * TweenSineIn
     * TweenSineOut
     * TweenSineInOut
     * TweenAnimationCurve
     * 
     */
    public SelneVioOptions Tween(BBTweenType tweenType)
    {
        // The lookup result replaces the whole tween delegate, unlike the Tween* helper methods
        // that append.
        this.tween = SelneVio.GetTween(tweenType);
        return this;
    }

    // Used to perform the curve tweening with animation curves
    private float TweenCurve(ref float alphaValue)
    {
        // The curve is evaluated at the alpha value passed by reference, and the value is not
        // changed here. This method depends on curve being set before the tween runs.
        return curve.Evaluate(alphaValue);
    }

    /**
     * Sets the juice event to be updating using the specified space.
     * Default is World Space.
     */
    public SelneVioOptions UseSpace(Space space)
    {
        this.space = space;
        return this;
    }

    /**
     * Sets the juice event to be updating using the specified space.
     * Default is World Space. This uses parent local space if transform is
     * child of something else.
     */
    public SelneVioOptions UseLocalSpace()
    {
        // Space.Self means that for a child transform, values are taken relative to its parent.
        this.space = Space.Self;
        return this;
    }

    /**
     * Sets the juice event to be updating using the specified space.
     * Default is World Space.
     */
    public SelneVioOptions UseWorldSpace()
    {
        this.space = Space.World;
        return this;
    }

    /**
     * Sets the juice event to update within the Update() function.
     * This is the default.
     */
    public SelneVioOptions WaitDelta()
    {
        this.wait = SelneVio.WaitDelta;
        return this;
    }

    /**
     * Sets the juice event to update within the LateUpdate() function.
     * Default is Update()
     */
    public SelneVioOptions WaitLateDelta()
    {
        this.wait = SelneVio.WaitLateDelta;
        return this;
    }

    /**
     * Sets the juice event to update within the FixedUpdate() function.
     * Default is Update()
     */
    public SelneVioOptions WaitFixedDelta()
    {
        this.wait = SelneVio.WaitFixedDelta;
        return this;
    }

    /**
     * Sets the juice event to use delta time for its timeline. Default.
     */
    public SelneVioOptions DeltaTime()
    {
        // Note the difference from the initial value, which is DefaultTimeDelta. This sets
        // TimeDelta, and the two are separate members.
        this.timeFunction = SelneVio.TimeDelta;
        return this;
    }

    /**
     * Sets the juice event to use fixed time update for its timeline.
     * Default is delta time.
     */
    public SelneVioOptions FixedTime()
    {
        this.timeFunction = SelneVio.TimeFixedDelta;
        return this;
    }

    /**
     * Sets the juice to use unscaled time update for its timeline.
     * Default is delta time.
     */
    public SelneVioOptions UnscaledTime()
    {
        this.timeFunction = SelneVio.TimeUnscaledTimeDelta;
        return this;
    }

    /**
     * Sets the juice event to update within the FixedUpdate() function. Same as
     * calling FixedTime().WaitFixedDelta();
     */
    public SelneVioOptions UseFixedUpdate()
    {
        // These two setters write independent fields, so they can be called in either order. Each
        // one can still be overridden by a later call in the chain.
        this.FixedTime();
        this.WaitFixedDelta();
        return this;
    }

    /**
     * Sets the juice event to update within the Update() function with delta time.
     * Same as calling DeltaTime().WaitDelta();
     */
    public SelneVioOptions UseDeltaTimeUpdate()
    {
        // This sets both the time source and the update loop, undoing any earlier FixedTime or
        // WaitFixedDelta call.
        this.DeltaTime();
        this.WaitDelta();
        return this;
    }

    /**
     * Sets the juice event to update within the Update() function with unscaled time.
     * Same as calling UnscaledTime().WaitDelta();
     */
    public SelneVioOptions UseUnscaledTimeUpdate()
    {
        // The update loop stays as Update while the timeline runs on unscaled time, so the juice
        // keeps moving when the time scale is 0.
        this.UnscaledTime();
        this.WaitDelta();
        return this;
    }

    /**
     * Sets the juice event to update within the LateUpdate() function with delta time.
     * Same as calling DeltaTime().WaitLateDelta();
     */
    public SelneVioOptions UseLateUpdate()
    {
        // Only the update loop changes here. The time source is scaled delta time, the same as in
        // UseDeltaTimeUpdate().
        this.DeltaTime();
        this.WaitLateDelta();
        return this;
    }
}
