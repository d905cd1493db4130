/*
 * Emits particles into a Unity ParticleSystem from a shape of its own (sphere, hemisphere, cone or
 * box) rather than the system's emitter. Start values come from the float and colour control
 * classes, which give a constant, a curve or gradient sample, or a random value between two of
 * those at a normalized time set on them. Each Update, UpdateSystem advances a looping clock,
 * accumulates fractional per-second emission and also emits along the path moved since the last
 * frame. Spawn takes a point and direction from the shape delegate, converts them to the system's
 * simulation space and emits one particle; Emit spawns a fixed burst.
 */
using UnityEngine;

[System.Serializable]
public class ParticleSourceFloatControl
{
  public ParticleSourceFloatControl(float minValue, float maxValue, ParticleSourceNumberControlType controlType)
  {
    this.minValue = minValue;
    this.maxValue = maxValue;
    this.controlType = controlType;
  }
  
  public ParticleSourceNumberControlType controlType;
  public AnimationCurve minCurve;
  public AnimationCurve maxCurve;
  public float minValue = 1.0f;
  public float maxValue = 1.0f;
  
  /// <summary>
  /// Normalized time used by the implicit float conversion; UpdateSystem sets it to the loop
  /// fraction before each spawn pass.
  /// </summary>
  public float time
  {
    get; set;
  }
  
  /// <summary>
  /// Curves are sampled only in the curve modes; the random modes draw from UnityEngine.Random, so
  /// they follow whatever seed is current.
  /// </summary>
  public float Evaluate(float time)
  {
    switch(controlType)
    {
      case ParticleSourceNumberControlType.Constant: return minValue;
      case ParticleSourceNumberControlType.RandomBetweenConstants: return Random.Range(minValue, maxValue);
      case ParticleSourceNumberControlType.Curve: return minCurve.Evaluate(time);
      case ParticleSourceNumberControlType.RandomBetweenCurves: return Random.Range(minCurve.Evaluate(time), maxCurve.Evaluate(time));
      default: return minValue;
    }
  }
  
  /// <summary>
  /// Lets a field initializer such as emission = 30.0f build a Constant control.
  /// </summary>
  public static implicit operator ParticleSourceFloatControl(float f)
  {
    return new ParticleSourceFloatControl(f, f, ParticleSourceNumberControlType.Constant);
  }
  
  /// <summary>
  /// Reading a control as a float evaluates it at its stored time, so in a random mode every read
  /// draws a fresh value.
  /// </summary>
  public static implicit operator float(ParticleSourceFloatControl f)
  {
    return f.Evaluate(f.time);
  }
}

[System.Serializable]
public class ParticleSourceColorControl
{
  public ParticleSourceColorControl(Color minValue, Color maxValue, ParticleSourceColorControlType controlType)
  {
    this.minValue = minValue;
    this.maxValue = maxValue;
    this.controlType = controlType;
  }
  
  public ParticleSourceColorControlType controlType;
  public Gradient minGradient;
  public Gradient maxGradient;
  public Color minValue = Color.white;
  public Color maxValue = Color.black;
  
  public float time
  {
    get; set;
  }
  
  public Color Evaluate(float time)
  {
    switch(controlType)
    {
      case ParticleSourceColorControlType.Constant: return minValue;
      // Blends both colours by a single random value, so results lie on the line between them
      // rather than varying per channel.
      case ParticleSourceColorControlType.RandomBetweenConstants: return Color.Lerp(minValue, maxValue, Random.value);
      case ParticleSourceColorControlType.Gradient: return minGradient.Evaluate(time);
      case ParticleSourceColorControlType.RandomBetweenGradients: return Color.Lerp(minGradient.Evaluate(time), maxGradient.Evaluate(time), Random.value);
      default: return minValue;
    }
  }
  
  public static implicit operator ParticleSourceColorControl(Color c)
  {
    return new ParticleSourceColorControl(c, c, ParticleSourceColorControlType.Constant);
  }
  
  public static implicit operator Color(ParticleSourceColorControl c)
  {
    return c.Evaluate (c.time);
  }
}

public class ParticleSource : MonoBehaviour 
{
  #region Inspector
  
  public string systemPrototype;
  public ParticleSystem system;
  
  /// <summary>
  /// Backing field only; the applyShape delegate is set through the shape setter, which Validate
  /// runs on enable and on validate.
  /// </summary>
  [SerializeField]
  private ParticleSourceShape _shape;
  
  /// <summary>
  /// Picks the cone's axis in AssignMatrix: 0 points it along +X, 1 along +Y, 2 along +Z; other
  /// values keep the previous rotation.
  /// </summary>
  [SerializeField]
  private int _direction;
  
  private Matrix4x4 _matrix;
  
  /// <summary>
  /// Starting seed for the running emission sequence, and the fixed seed for Emit bursts and the
  /// debug preview.
  /// </summary>
  public int seed = 12345;
  public float duration = 5.0f;
  public bool looping = true;
  /// <summary>
  /// Particles per unit the source moves since the previous update, in addition to the per-second
  /// emission.
  /// </summary>
  public float emissionByDistance = 0.0f;
  public bool emissionByVolume = false;
  
  [SerializeField]
  private bool _emissionEnabled = true;
  
  public bool debugEmission = false;
  public bool useUnscaledTime = false;
  
  public Vector3 _offset;
  
  public ParticleSourceFloatControl emission = 30.0f;
  public ParticleSourceFloatControl startLifetime = 5.0f;
  public ParticleSourceFloatControl startSpeed = 5.0f;
  public ParticleSourceFloatControl startSize = 1.0f;
  /// <summary>
  /// -1 keeps size scale 1; 0 to 2 take that local scale axis; 3 averages local scale; 4 averages
  /// lossy scale; 5 and 6 take the largest lossy axis.
  /// </summary>
  public int inheritSourceScale = -1;
  public ParticleSourceFloatControl startRotation = 0.0f;
  public ParticleSourceColorControl startColor = Color.white;
  
  public Vector3 size = Vector3.one;
  public ParticleSourceEmitType emitFrom;
  public bool emitFromShell;
  public float radius = 1.0f;
  public float angle = 25.0f;
  public float depth = 5.0f;
  
  public Vector3 localDirection;
  public Vector3 worldDirection;
  [Range(0.0f, 1.0f)]
  public float randomDirection = 0.0f;
  [Range(0.0f, 1.0f)]
  public float velocityFromSurface = 1.0f;
  /// <summary>
  /// Fraction of the source's own movement velocity added to each particle (see the sign note in
  /// GetLastPosition).
  /// </summary>
  public float inheritVelocity = 0.0f;
  
  #endregion
  
  /// <summary>
  /// Any value outside the four cases leaves applyShape as it was.
  /// </summary>
  public ParticleSourceShape shape
  {
    get { return _shape; }
    set 
    { 
      _shape = value; 
      
      switch(_shape)
      {
        case ParticleSourceShape.Sphere: applyShape = ShapeSphere; break;
        case ParticleSourceShape.Hemisphere: applyShape = ShapeHemisphere; break;
        case ParticleSourceShape.Cone: applyShape = ShapeCone; break;
        case ParticleSourceShape.Box: applyShape = ShapeBox; break;
      }
    }
  }
  
  /// <summary>
  /// Turning emission on restarts the loop clock from zero.
  /// </summary>
  public bool emissionEnabled
  {
    get { return _emissionEnabled; }
    set
    {
      _emissionEnabled = value;
      if(_emissionEnabled)
      {
        _startTime = 0f;
      }
    }
  }
  
  public int direction
  {
    get { return _direction; }
    set
    {
      _direction = value;
      AssignMatrix();
    }
  }
  
  public Matrix4x4 matrix
  {
    get { return _matrix; }
  }
  
  /// <summary>
  /// Sphere, hemisphere and box scale by the largest lossy scale axis only, not by all three axes.
  /// </summary>
  public float Volume
  {
    get 
    {
      Vector3 scale = transform.lossyScale;
      
      switch(_shape)
      {
        case ParticleSourceShape.Sphere: return 4.71238898038469f * radius * radius * Mathf.Max(scale.x, scale.y, scale.z);
        case ParticleSourceShape.Hemisphere: return 2.35619449019234f * radius * radius * Mathf.Max (scale.x, scale.y, scale.z);
        
        // Frustum volume from two diameters, π·depth/12·(d1² + d1·d2 + d2²); e.g. radius 1, angle
        // 45, depth 5 gives d1 = 2, d2 = 4 and about 36.65 before scaling.
        case ParticleSourceShape.Cone: 
          float smallRadius = radius * 2.0f;
          float bigRadius = radius * (1.0f + Mathf.Tan(Mathf.Min(angle, nintyMax) * Mathf.Deg2Rad)) * 2.0f;
          
          return Mathf.PI * depth / 12.0f * (smallRadius * smallRadius + bigRadius * smallRadius + bigRadius * bigRadius) * Mathf.Max(scale.x, scale.y, scale.z);
          
        case ParticleSourceShape.Box: return size.x * size.y * size.z * Mathf.Max(scale.x, scale.y, scale.z);
        default: return 0f;
      }
    }
  }
  
  /// <summary>
  /// Builds rotation then prepends a translation by offset, so shape points are turned first and
  /// then shifted.
  /// </summary>
  void AssignMatrix()
  {
    switch(direction)
    {
      case 0: 
        _matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler(0, 90f, 0f), Vector3.one); 
        break;
      case 1: 
        _matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler(-90f, 0, 0f), Vector3.one);
        break;
      case 2: 
        _matrix = Matrix4x4.identity;
        break;
      default:
        // The previous offset is taken out; it is applied again below.
        _matrix.m03 = _matrix.m13 = _matrix.m23 = 0f;
        break;
    }
    
    _matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one) * _matrix;
  }
  
  public Vector3 offset
  {
    get { return _offset; }
    set 
    {  
      _offset = value; 
      AssignMatrix();
    }
  }
  
  public Transform systemTransform
  {
    get
    {
      if(_systemTransform == null)
      {
        _systemTransform = system.transform;
      }
      
      return _systemTransform;
    }
  }
  
  /// <summary>
  /// Cached once per frame: in the system's local space when it simulates locally, otherwise world
  /// space; with no system the last cached value is returned.
  /// </summary>
  Vector3 localPosition
  {
    get
    {
      if(localPositionFrame != Time.frameCount && system != null)
      {
        if(system.simulationSpace == ParticleSystemSimulationSpace.Local)
        {
          _localPosition = systemTransform.InverseTransformPoint(transform.position);
        }
        else
        {
          _localPosition = transform.position;
        }
        
        localPositionFrame = Time.frameCount;
      }
      
      return _localPosition;
    }
  }

  public static readonly float nintyMax = 90f - Mathf.Epsilon;

  /// <summary>
  /// _deltaPosition is previous minus current, the reverse of the motion, so Spawn subtracting
  /// _velocity × inheritVelocity adds the real movement.
  /// </summary>
  void GetLastPosition(float deltaTime)
  {
    _deltaPosition = _lastPosition - localPosition;
    _velocity = _deltaPosition / deltaTime;
    _lastPosition = localPosition;
  }

  private int _seed;
  private float _accumulator;
  
  private float _startTime;
  private float _time;
  
  private Vector3 _lastPosition;
  private Vector3 _velocity;
  private Vector3 _deltaPosition;
  private Transform _systemTransform;

  /// <summary>
  /// _seed is the running seed that UpdateSystem restores and saves around each emission batch.
  /// </summary>
  void Start()
  {
    _seed = seed;

    if(emissionEnabled)
    {
      _startTime = Time.time;
    }
  }
  
  /// <summary>
  /// With no system assigned but a prototype named, spawns one at identity and uses its
  /// ParticleSystem.
  /// </summary>
  void Awake()
  {
    if(system == null && !string.IsNullOrEmpty(systemPrototype))
    {
      system = ObjectFactory.Prefetch(systemPrototype)
          .Identity()
          .Spawn()
          .GetComponent<ParticleSystem>();
      
    }
  }
  
  /// <summary>
  /// Setting _lastPosition first makes the first delta zero; Validate then builds applyShape and
  /// the matrix before any Spawn.
  /// </summary>
  protected virtual void OnEnable()
  {
    _lastPosition = localPosition;
    GetLastPosition(1);
    
    Validate();
  }
  
  public delegate void ShapeFunction(out Vector3 position, out Vector3 velocity);
  
  ShapeFunction applyShape;

  int localPositionFrame = 0;
  Vector3 _localPosition;
  
  /// <summary>
  /// Outside play mode the particle system is also stepped by hand, 0.01 seconds per call.
  /// </summary>
  void Update()
  {
    UpdateSystem(useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);

    if (!Application.isPlaying && system != null)
    { 
      system.Simulate(0.01f, true, false);
    }
  }
  
  public void UpdateSystem(float deltaTime)
  {
    if(!emissionEnabled || system == null)
    {
      return;
    }

    GetLastPosition(deltaTime);

    // Looping wraps the clock, e.g. duration 5 and 4.9 + 0.2 give 0.1 and _time 0.02; non-looping
    // pins it at duration, so _time is 1.
    _startTime += deltaTime;
    
    if(looping)
    {
      _startTime = _startTime % duration;
    }
    else
    {
      _startTime = duration;
    }
    
    _time = _startTime / duration;
    
    emission.time = _time;
    startLifetime.time = _time;
    startSpeed.time = _time;
    startSize.time = _time;
    startRotation.time = _time;
    startColor.time = _time;
    
    if(emission > 0f)
    {
      if(emissionByVolume)
      {
        _accumulator += emission * deltaTime * Volume;
      }
      else
      {
        _accumulator += emission * deltaTime;
      }
      
      // Example: emission 30 at deltaTime 0.05 adds 1.5, spawning 1 and keeping 0.5 for the next
      // frame.
      if(_accumulator >= 1.0f)
      {
        int spawnCount = Mathf.FloorToInt(_accumulator);
        _accumulator %= 1.0f;
        
        // Swapping in _seed keeps this emission sequence independent of other Random use;
        // restoring afterwards leaves the caller's sequence undisturbed.
        int tmpSeed = Random.seed;
        Random.seed = _seed;
        
        for(int i = 0; i < spawnCount; i++)
        {
          Spawn();
        }
        
        _seed = Random.seed;
        Random.seed = tmpSeed;
      }
    }
    
    if(emissionByDistance > 0f)
    {
      float deltaMagnitude = _deltaPosition.magnitude;
      
      float particleCount = Mathf.Floor(deltaMagnitude * emissionByDistance);
      
      if(particleCount > 0)
      {
        if(emissionByVolume)
        {
          particleCount *= Volume;
        }
        
        // Steps run from the current position (0) back toward the previous one (1), e.g. 6
        // particles give steps of 1/6, so both ends can receive one.
        float inc = 1f / particleCount;
        float step = 0f;
        
        while(step <= 1.0f)
        {
          Vector3 position = _localPosition + _deltaPosition * step;
          Spawn(system.simulationSpace == ParticleSystemSimulationSpace.Local ? systemTransform.TransformPoint(position) : position);
          step += inc;
        }
      }
    }

    // A non-looping source emits during a single update, then switches itself off.
    if(!looping)
    {
      emissionEnabled = false;
    }
  }
  
  void Spawn()
  {
    Spawn(transform.position);
  }
  
  void Spawn(Vector3 worldPosition)
  {
    if(applyShape == null)
      return;

    Vector3 position, velocity;
    applyShape(out position, out velocity);
    
    // The shape returns a point around this transform; this moves it to be around worldPosition
    // instead.
    position = position - transform.position + worldPosition;
    
    if(system.simulationSpace == ParticleSystemSimulationSpace.Local)
    {
      position = system.transform.InverseTransformPoint(position);
      velocity = system.transform.InverseTransformDirection(velocity);
    }

    float startScale = 1.0f;

    if(inheritSourceScale == 6)
    {
      Vector3 scale = transform.lossyScale;
      startScale = Mathf.Max(scale.x,scale.y,scale.z);
    }
    else if(inheritSourceScale == 5)
    {
      Vector3 scale = transform.lossyScale;
      startScale = Mathf.Max(scale.x,scale.y,scale.z);
    }
    else if(inheritSourceScale == 4)
    {
      Vector3 scale = transform.lossyScale;
      startScale = (scale.x + scale.y + scale.z) / 3;
    }
    else if(inheritSourceScale == 3)
    {
      Vector3 scale = transform.localScale;
      startScale = (scale.x + scale.y + scale.z) / 3;  
    }
    else if(inheritSourceScale >= 0)
    {
      startScale = transform.localScale[inheritSourceScale];
    }

    // Each control read here evaluates at the current _time.
    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams() 
    {
      position = position,
      velocity = velocity - _velocity * inheritVelocity,
      startSize = (float)startSize * startScale,
      startLifetime = (float)startLifetime,
      startColor = (Color)startColor,
      rotation = (float)startRotation,
        axisOfRotation = Random.onUnitSphere,
        randomSeed = (uint)Random.Range(int.MinValue, int.MaxValue),
      angularVelocity = Random.Range(-1.0f, 1.0f)
    };
    
    system.Emit(emitParams, 1);
  }
  
  void OnDrawGizmos()
  {
    if(system != null && _emissionEnabled)
    {
      Gizmos.DrawLine(transform.position, system.transform.position);
    }
  }

  void OnDrawGizmosSelected()
  {
    Gizmos.color = new Color(1f,1f,1f, 0.5f);
    switch(_shape)
    {
      case ParticleSourceShape.Sphere:
        Gizmos.DrawWireSphere(transform.position, radius);
      break;
      case ParticleSourceShape.Hemisphere:
        Gizmos.DrawWireSphere(transform.position, radius);
        break;
      case ParticleSourceShape.Box:
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, size);
        break;
      // Draws 16-segment rings at the base and at depth, with four lines joining them; prev starts
      // at index 15 so the first segment closes each ring.
      case ParticleSourceShape.Cone:
        
        Gizmos.matrix = transform.localToWorldMatrix * matrix;
        
        Gizmos.DrawRay(Vector3.zero, Vector3.forward * depth);
        
        float step = Mathf.PI / 8f;
        
        Vector3 prev = new Vector3(Mathf.Sin (15f * step), Mathf.Cos (15f * step));
        Vector3 current;
        
        float bigRadius = radius * (1.0f + Mathf.Tan(Mathf.Min(angle, nintyMax) * Mathf.Deg2Rad));
        
        for(int i = 0; i < 16; i++)
        {
          current = new Vector3(Mathf.Sin (i * step), Mathf.Cos (i * step));
          Gizmos.DrawLine(current * bigRadius + Vector3.forward * depth, prev * bigRadius + Vector3.forward * depth);
          Gizmos.DrawLine(current * radius, prev * radius);
          
          if(i % 4 == 0)
          {
            Gizmos.DrawLine(current * bigRadius + Vector3.forward * depth, current * radius);
          }
          prev = current;
        }
        
        break;
    }
    
    // Previews one second's worth of emission using the fixed seed so the markers stay still
    // between repaints, then restores the seed.
    if(debugEmission)
    {
      Gizmos.matrix = Matrix4x4.identity;
      Gizmos.color = Color.green;
      
      int tmpSeed = Random.seed;
      Random.seed = seed;
      
      Vector3 velocity;
      Vector3 position;
      
      float max = emission;
      
      if(emissionByVolume)
      {
        max *= Volume;
      }
      
      for(int i = 0; i < max; i++)
      {
        switch(_shape)
        {
          case ParticleSourceShape.Sphere: ShapeSphere(out position, out velocity); break;
          case ParticleSourceShape.Hemisphere: ShapeHemisphere(out position, out velocity); break;
          case ParticleSourceShape.Box: ShapeBox(out position, out velocity); break;
          case ParticleSourceShape.Cone: ShapeCone(out position, out velocity); break;
          default: 
            position = Vector3.zero;
            velocity = Vector3.zero; 
          break;
        }
        
        Gizmos.DrawWireSphere(position, 0.05f);
        Gizmos.DrawRay(position, velocity);
      }
      
      Random.seed = tmpSeed;
    }
  }
  
  protected virtual void OnValidate()
  {
    Validate();
  }

  /// <summary>
  /// Reassigns through the setters to rebuild applyShape and the matrix from serialized values.
  /// </summary>
  private void Validate()
  {
    shape = _shape;
    direction = _direction;
    offset = _offset;
  }
  
  /// <summary>
  /// Advances emission by deltaTime and, if asked, steps the particle system by the same amount;
  /// returns the system or null.
  /// </summary>
  public ParticleSystem Simulate(float deltaTime, bool updateSystem)
  {
    if(system != null)
    {
      UpdateSystem(deltaTime);

      if (updateSystem)
      {
        system.Simulate(deltaTime, true, false);
        Debug.Log(name);
      }
    }
    
    return system;
  }
  
  public void Emit()
  {
    Emit(emission, emissionByVolume);
  }

  /// <summary>
  /// Reseeds with seed each call, so equal bursts reproduce the same pattern.
  /// </summary>
  public void Emit(float count, bool byVolume = false)
  {
    if(system == null)
    {
      Debug.LogWarning(string.Format("Cannot Emit particles from {0}, 'system' is null", name));
      return;
    }
    
    int tmpSeed = Random.seed;
    Random.seed = seed;
    
    int spawnTotal = 0;
    
    // By volume the count is truncated, e.g. 2.3 × volume 4 gives 9; otherwise it is rounded up,
    // so 2.3 gives 3.
    if(byVolume && Volume > 0)
    {
      spawnTotal = (int)(count * Volume);
    }
    else
    {
      spawnTotal = Mathf.CeilToInt(count);
    }
    
    for(int i = 0; i < spawnTotal; i++)
    {
      Spawn();
    }
    
    Random.seed = tmpSeed;
  }
  
  /// <summary>
  /// p is an angle in -π..π around the cone axis; each mode places a point in cone space, then
  /// applies _matrix and this transform.
  /// </summary>
  private void ShapeCone(out Vector3 position, out Vector3 velocity)
  {
    Vector3 around = Vector3.zero;
    float p = Random.Range(-1f, 1f) * Mathf.PI;
    
    position = Vector3.zero;
    
    if(emitFrom == ParticleSourceEmitType.BaseShell)
    {
      around.x = Mathf.Sin(p);
      around.y = Mathf.Cos(p);
      around.z = 0f;
      
      position = transform.TransformPoint(_matrix.MultiplyPoint(around * radius));
    }
    else if(emitFrom == ParticleSourceEmitType.Base)
    {
      // x and y take separate random scales, giving a point inside the base disk.
      around.x = Mathf.Sin(p) * Random.value;
      around.y = Mathf.Cos(p) * Random.value;
      around.z = 0f;
      
      position = transform.TransformPoint(_matrix.MultiplyPoint(around * radius));
    }
    else if(emitFrom == ParticleSourceEmitType.Volume)
    {
      // rv 0 lands on the far ring at z = depth, rv 1 on the base ring at z = 0; e.g. radius 1,
      // angle 45, depth 5 gives a far radius of 6.
      float rv = Random.value;
      
      around.x = Mathf.Sin(p) * Random.value;
      around.y = Mathf.Cos(p) * Random.value;
      around.z = 0f;
      
      position = Vector3.Lerp(around * (1f + Mathf.Tan(Mathf.Min(angle, nintyMax) * Mathf.Deg2Rad) * depth), around, rv) * radius;
      position.z = depth * (1.0f - rv);
      position = transform.TransformPoint(_matrix.MultiplyPoint(position));
    }
    else if(emitFrom == ParticleSourceEmitType.VolumeShell)
    {
      float rv = Random.value;
      
      around.x = Mathf.Sin(p);
      around.y = Mathf.Cos(p);
      around.z = 0f;
      
      position = Vector3.Lerp(around * (1f + Mathf.Tan(Mathf.Min(angle, nintyMax) * Mathf.Deg2Rad) * depth), around, rv) * radius;
      position.z = depth * (1.0f - rv);
      position = transform.TransformPoint(_matrix.MultiplyPoint(position));
    }
    
    // around has no z, so surface velocity points outward from the axis rather than along it.
    velocity = ProcessVelocity(_matrix.MultiplyVector(around));
  }
  
  /// <summary>
  /// Shell points lie on the sphere; otherwise the radius is scaled by one random value.
  /// </summary>
  private void ShapeSphere(out Vector3 position, out Vector3 velocity)
  {
    Vector3 surface = Random.onUnitSphere;
    
    if(emitFromShell)
    {
      position = transform.TransformPoint(surface * radius);
    }
    else
    {
      position = transform.TransformPoint(surface * radius * Random.value);
    }
    
    velocity = ProcessVelocity(surface);
  }
  
  void ShapeHemisphere(out Vector3 position, out Vector3 velocity)
  {
    Vector3 surface = Random.onUnitSphere;
    
    // Folding z positive keeps points on the +Z half of the local sphere.
    surface.z = Mathf.Abs (surface.z);
    
    if(emitFromShell)
    {
      position = transform.TransformPoint(surface * radius);
    }
    else
    {
      position = transform.TransformPoint(surface * radius * Random.value);
    }
    
    velocity = ProcessVelocity(surface);
  }
  
  void ShapeBox(out Vector3 position, out Vector3 velocity)
  {
    Vector3 surface = new Vector3(Random.Range (-1f, 1f), Random.Range (-1f, 1f), Random.Range (-1f, 1f));
    
    if(emitFromShell)
    {
      // Forces one random axis to ±1, moving the point onto a face of the box.
      surface[Random.Range(0, 3)] = Mathf.Sign((Random.value > 0.5f ? -1f : 1f));
    }
    
    position = transform.TransformPoint(Vector3.Scale(surface * 0.5f, size));
    
    velocity = ProcessVelocity(surface);
  }
  
  /// <summary>
  /// Sums world direction, local direction, the surface direction weighted by velocityFromSurface
  /// and random jitter, then normalizes.
  /// </summary>
  Vector3 ProcessVelocity(Vector3 vector)
  {
    Vector3 dir = worldDirection;
    dir += transform.TransformDirection(localDirection);
    
    if(velocityFromSurface > 0f)
    {
      dir += transform.TransformDirection(vector) * velocityFromSurface;
    }
    
    if(randomDirection > 0f)
    {
      dir += Random.onUnitSphere * randomDirection;
    }
    
    // Example: worldDirection (0,1,0), surface (1,0,0), weight 1, speed 5 give about (3.54, 3.54,
    // 0); an all-zero sum gives zero velocity.
    return dir.normalized * startSpeed;
  }
}
