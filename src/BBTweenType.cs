/// <summary>
/// Used to define what algorithm will be used to transition between timeframes.
/// </summary>
public enum BBTweenType
{
    /// <summary>
    /// BBTween uses a linear equation.
    /// Equation: y = ax + b
    /// </summary>
    Linear,

    /// <summary>
    /// BBTween uses a quadratic easing equation.
    /// Equation: y = ax^2 + bx + c
    /// </summary>
    Quad,

    /// <summary>
    /// BBTween uses a cubic easing equation.
    /// Equation: y = ax^3 + bx^2 + cx + d
    /// </summary>
    Cubic,
    
    /// <summary>
    /// BBTween uses a quartic easing equation.
    /// Equation: y = ax^4 + bx^2 + cx^2 + dx + e
    /// </summary>
    Quart,

    /// <summary>
    /// BBTween uses a smooth step equation 
    /// Equation: t * t * (3.0f - 2.0f * t)
    /// </summary>
    SmoothStep,

    /// <summary>
    /// BBTween moves backward before going forward into the target value.
    /// </summary>
    BackIn,

    /// <summary>
    /// BBTween starts by going forward and overshoots the target before moving backwards to its target value.
    /// </summary>
    BackOut,

    /// <summary>
    /// BBTween starts by going backwards before moving forward and overshooting the target, before moving back at the target.
    /// </summary>
    BackInOut,

    /// <summary>
    /// BBTween bounces off the end point.
    /// </summary>
    BounceOut,

    /// <summary>
    /// The reversed version of BBTweenType.BounceOut.
    /// </summary>
    BounceIn,

    /// <summary>
    /// BBTween starts by moving backwards before moving forwards and bouncing just before the end, before finally continuing on.
    /// </summary>
    BounceInOut,

    /// <summary>
    /// BBTween uses a circular easing equation.
    /// Equation: y = 1 - sqrt(1 - t^2)
    /// </summary>
    CircIn,

    /// <summary>
    /// The reversed version of BBTweenType.CircIn.
    /// Equation: y = sqrt(t * (2 - t))
    /// </summary>
    CircOut,

    /// <summary>
    /// BBTween moves faster as it gets closer to the target.
    /// </summary>
    CircInOut,

    /// <summary>
    /// BBTween uses a cubic easing equation.
    /// Equation: y = ax^3
    /// </summary>
    CubicIn,

    /// <summary>
    /// BBTween uses a reverse cubic easing equation.
    /// Equation: f(t)=ax(t-1)^3 + 1
    /// </summary>
    CubicOut,

    /// <summary>
    /// BBTween moves faster as it gets closer to the end point.
    /// </summary>
    CubicInOut,
    
    /// <summary>
    /// BBTween increments its value in sudden bursts.
    /// </summary>
    ElasticIn,

    /// <summary>
    /// BBTween overshoots its target by a diminishing amount, before settling down on its target value.
    /// </summary>
    ElasticOut,

    /// <summary>
    /// BBTween starts by incrementing its though sudden bursts, and overshoots its target by a diminishing amount before finally settling down on its target value.
    /// </summary>
    ElasticInOut,

    /// <summary>
    /// BBTween moves slow at first and then speeds up towards the end of its transition.
    /// Equation: y = pow(2.0f, 10.0f * (t - 1.0f));
    /// </summary>
    ExpoIn,

    /// <summary>
    /// BBTween moves faster at first, then gets gradually slower.
    /// Equation: y = -pow(2.0f, -10.0f * t) + 1.0f;
    /// </summary>
    ExpoOut,

    /// <summary>
    /// BBTween starts off slowly before reaching a burst towards the end, before slowly reaching its target value.
    /// </summary>
    ExpoInOut,

    /// <summary>
    /// BBTween starts off slowly and then gradually speeds up as it reaches its target value.
    /// </summary>
    QuadIn,

    /// <summary>
    /// BBTween starts off quickly before gradually slowing down as it reaches its target value
    /// </summary>
    QuadOut,

    /// <summary>
    /// BBTween starts off slowly and speeds up in the middle before slowing down again as it reaches its target value
    /// </summary>
    QuadInOut,

    /// <summary>
    /// BBTween uses a quartic easing equation.
    /// Equation: y = ax^4
    /// </summary>
    QuartIn,

    /// <summary>
    /// BBTween uses a reverse quartic easing equation.
    /// Equation: y = a(x-1)^4 + 1
    /// </summary>
    QuartOut,

    /// <summary>
    /// BBTween goes slowly at first and accelerates dramatically as it reaches its target value.
    /// </summary>
    QuartInOut,

    /// <summary>
    /// BBTween uses a quintic easing equation.
    /// Equation: y = ax^5
    /// NOTE: Transitions will move slowly at first and then drastically accelerate.
    /// </summary>
    QuintIn,

    /// <summary>
    /// BBTween uses a reverse quintic easing equation.
    /// Eqaution: y = a(x - 1)^5 + 1;
    /// </summary>
    QuintOut,

    /// <summary>
    /// BBTween starts slow and then is super fast in middle and then gets slower by the end.
    /// </summary>
    QuintInOut,

    /// <summary>
    /// BBTween transitions slowly at first and gradually picks up the closer it is to its finish.
    /// </summary>
    SineIn,

    /// <summary>
    /// BBTween has quick initial transitions and slows down as it reaches its final value.
    /// </summary>
    SineOut,

    /// <summary>
    /// BBTween starts off slowly and transitions faster in the middle before it slows down as it reaches its final value.
    /// </summary>
    SineInOut
}
