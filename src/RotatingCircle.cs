/*
 * Drives one ring: it turns every frame while isTurning holds, and coroutines animate its mesh
 * fields, from which BuildCircleMesh rebuilds when they change. The gap can swing wider and back,
 * the ring can move to a new radius, leave outward and hide itself, or shrink its scale at game
 * over. Contact with the disk is passed to GameController.CheckCollision. OnEnable resets
 * rotation, scale and flags on each activation.
 */
using System.Collections;
using UnityEngine;

public class RotatingCircle : MonoBehaviour
{
    // Turning speed in degrees a second, and which way.
    public float RotationSpeed;
    public bool Direction;
    /// <summary>
    /// The z rotation in degrees that OnEnable gives the ring.
    /// </summary>
    public float StartAngle;
    /// <summary>
    /// The endAngle at the start and end of each swing of the gap.
    /// </summary>
    public float SpaceStartAngle;
    /// <summary>
    /// The cosine's phase speed in radians a second: a speed of pi gives one swing out and back
    /// every 2 seconds.
    /// </summary>
    public float SpaceOscilationSpeed;
    /// <summary>
    /// Must be set before the disk touches the ring, since OnTriggerEnter2D calls it.
    /// </summary>
    public GameController GameController;

    private bool isTurning;
    private bool isEntering;

    public bool IsOscilatingSpace { get; private set; }

    /// <summary>
    /// These are looked up with GetComponent on each use.
    /// </summary>
    public BuildCircleMesh CircleMesh => GetComponent<BuildCircleMesh>();
    public CircleCollider2D CircleCollider => GetComponent<CircleCollider2D>();
    public MeshRenderer CircleMeshRenderer => GetComponent<MeshRenderer>();

    // Pooled rings are enabled again and again, so each use starts clean.
    void OnEnable()
    {
        transform.rotation = Quaternion.Euler(0, 0, StartAngle);
        transform.localScale = Vector3.one;
        isTurning = true;
        isEntering = false;
        IsOscilatingSpace = false;
    }

    void Update()
    {
        if (isTurning)
        {
            float step = (Direction ? RotationSpeed : -RotationSpeed) * Time.deltaTime;
            // Adds the step to the current z angle: a speed of 90 at 1/60 s a frame turns 1.5
            // degrees a frame, and Direction picks the sign.
            transform.rotation = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + step);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the disk carries a MovingCircle; rings always overlap each other.
        if (other.GetComponent<MovingCircle>() != null)
        {
            GameController.CheckCollision(this);
        }
    }

    public void OscilateSpace(float maxEndAngle)
    {
        IsOscilatingSpace = true;
        StartCoroutine(OscilateSpaceCoroutine(maxEndAngle));
    }

    IEnumerator OscilateSpaceCoroutine(float maxEndAngle)
    {
        float startTime = Time.time;
        while (IsOscilatingSpace)
        {
            // The gap swings from SpaceStartAngle to maxEndAngle and back.
            float swing = (1 - Mathf.Cos((Time.time - startTime) * SpaceOscilationSpeed)) / 2;
            // At the start the swing is 0, so endAngle is SpaceStartAngle; it reaches maxEndAngle
            // after pi / SpaceOscilationSpeed seconds.
            CircleMesh.endAngle = Mathf.Lerp(SpaceStartAngle, maxEndAngle, swing);
            yield return null;
        }
    }

    public void StopOscilationSpace()
    {
        // The coroutine sees this on its next frame and ends, leaving endAngle where it was.
        IsOscilatingSpace = false;
    }

    public void AnimateEnterToRadius(float radius)
    {
        isEntering = true;
        StartCoroutine(AnimateEnterToRadiusCoroutine(radius));
    }

    IEnumerator AnimateEnterToRadiusCoroutine(float radius)
    {
        float startRadius = CircleMesh.innerRadius;
        float startTime = Time.time;
        float progress = 0;
        while (isEntering && progress < 1)
        {
            // Progress grows 4 a second, so the move takes 0.25 s; Lerp clamps, so the last step
            // lands exactly on the target radius.
            progress = (Time.time - startTime) * 4;
            CircleMesh.innerRadius = Mathf.Lerp(startRadius, radius, progress);
            // The collider reaches a fifth of the way into the band: inner 1.3 and width 0.5 give
            // 1.4.
            CircleCollider.radius = CircleMesh.innerRadius + (CircleMesh.circleWidth / 5);
            yield return null;
        }
    }

    public void StopEnterToRadius()
    {
        // Stopping leaves the radius wherever the move had reached.
        isEntering = false;
    }

    public void AnimateExit()
    {
        StartCoroutine(AnimateExitCoroutine());
    }

    // The ring leaves outward, then goes back to the pool.
    IEnumerator AnimateExitCoroutine()
    {
        float startRadius = CircleMesh.innerRadius;
        float startTime = Time.time;
        while (Time.time - startTime < 0.25f)
        {
            // The inner radius grows 4 units a second for 0.25 s, about one unit in all.
            CircleMesh.innerRadius = startRadius + (Time.time - startTime) * 4;
            yield return null;
        }
        gameObject.SetActive(false);
    }

    public void GameOverEffect()
    {
        // Only OnEnable sets isTurning again, so the ring stays still until it is reused.
        isTurning = false;
        StartCoroutine(GameOverEffectCoroutine());
    }

    // Shrinks toward the centre until ClearBoard hides the ring.
    IEnumerator GameOverEffectCoroutine()
    {
        float startTime = Time.time;
        while (true)
        {
            // Lerp clamps, so the scale falls from 1 to 0 over one second and then stays at 0.
            float scale = Mathf.Lerp(1, 0, Time.time - startTime);
            transform.localScale = new Vector3(scale, scale, 1);
            yield return null;
        }
    }
}
