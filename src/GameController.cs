/*
 * Runs a ring-tapping game in which six concentric rotating arcs, each with a gap, surround a
 * center circle, and a disk rides the outermost arc. Each tap grows every arc one radius slot
 * outward, removes the outermost arc and spawns a new innermost one. CheckCollision scores when
 * the disk lies inside an arc's gap and ends the game otherwise. Difficulty tables, keyed on how
 * many arcs have been created, set speeds, gap sizes and oscillation. The flags isGameOver and
 * isMoving gate taps as play moves through MainMenu/ClearBoard, Setup on replay, and GameOver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lean;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    private const int NO_ARCS = 6;
    private float centerRadius;
    private float startArcWidth;
    private float startArcRadius;
    private float startArcEndAngle;

    [Serializable]
    public class UIElements
    {
        public Text scoreText;
        public GameObject gameOverScreen;
        public Button playButton;
        public GameObject mainMenuTitle;
        public GameObject gameOverTitle;
        public Text gameOverScore;
        public Text gameOverTopScore;
    }

    public UIElements uiElements;

    [SerializeField] private ShareUtils shareUtils;

    [SerializeField] private GameObject shadowContainer;
    [SerializeField] private GameObject circlesContainer;
    [SerializeField] private Material shadowMaterial;
    [SerializeField] private Material circleDisappearMaterial;
    [SerializeField] private Material circleMaterial;
    [SerializeField] private GameObject movingDisk;
    [SerializeField] private GameObject circlePrefab;
    [SerializeField] private GameObject centerCircle;    

    /// <summary>
    /// Index 0 is the innermost arc and NO_ARCS - 1 the outermost; OnTapEnd shifts entries up by
    /// one after each tap.
    /// </summary>
    private RotatingCircle[] m_Circles;
    private NewObjectPoolerScript circlesPooler;
    private BuildCircleMesh movingDiskCricleMesh;

    private float arcsSpacing;
    private bool prevDirection;
    private float prevRotSpeed;

    private float distanceToCenter;
    /// <summary>
    /// Index in m_Circles of the arc the disk is parented to; Setup sets it to the outermost, and
    /// SetMoveDiskPos and moveDiskCoroutineTo decrement it.
    /// </summary>
    private int currentParentIndex;

    private bool isMoving;

    /// <summary>
    /// Counts arc coroutines finished in the current tap; reaching NO_ARCS triggers OnTapEnd.
    /// </summary>
    private int processedCircles;

    private float movingDiskRadius;

    private bool isGameOver;

    /// <summary>
    /// Set by ClearBoard and never cleared here; because Awake reaches ClearBoard through MainMenu,
    /// every later SetupColorScheme fades instead of snapping.
    /// </summary>
    private bool hadGameOver;

    /// <summary>
    /// Circles created since Setup, including the initial six; this is the level compared against
    /// the x of each chance table row.
    /// </summary>
    private int currentNoCircles;

    private int prevSchemeIndex;

    private int lastTimeInterstetial;

    /// <summary>
    /// Rows are (threshold, value, value), where x is the minimum currentNoCircles for the row (see
    /// GetChanceFrom); here y is the oscillation chance out of 10 and z the limit passed to
    /// OscilateSpace.
    /// </summary>
    private Vector3[] randomOscilateChances;
    /// <summary>
    /// y is the upper bound of the random rotation speed; z is unused by CreateCircle.
    /// </summary>
    private Vector3[] randomMaxSpeedChance;
    /// <summary>
    /// y and z bound the random endAngle, the arc's size in degrees, so the gap is 360 minus it;
    /// row 0, for example, gives gaps of 25 to 45 degrees.
    /// </summary>
    private Vector3[] randomMaxAngleSize;

    /// <summary>
    /// Color pairs where element 0 is the camera background and element 1 the shadow material and
    /// score text; index 16 is the scheme GameOver uses.
    /// </summary>
    ArrayList colorSets;

    public GameController()
    {
        // Starting at -360 keeps the first arc's speed outside the ±35 window in CreateCircle, so
        // the first arc is never adjusted.
        prevRotSpeed = -360;
        randomOscilateChances = new Vector3[4] {
            new Vector3(0, 0, 340),
            new Vector3(12, 3, 340),
            new Vector3(20, 4, 340),
            new Vector3(35, 4, 350)
        };
        randomMaxSpeedChance = new Vector3[] {
            new Vector3(0, 100, 0),
            new Vector3(9, 130, 0),
            new Vector3(25, 160, 0),
            new Vector3(40, 200, 0)
        };
        randomMaxAngleSize = new Vector3[] {
            new Vector3(0, 315, 335),
            new Vector3(11, 315, 345),
            new Vector3(22, 325, 348)
        };
        colorSets = new ArrayList() {
            new Color[] {
                new Color(244 / 255f, 67 / 255f, 54 / 255f),
                new Color(211 / 255f, 47 / 255f, 47 / 255f)
            },
            new Color[] {
                new Color(233 / 255f, 30 / 255f, 99 / 255f),
                new Color(194 / 255f, 24 / 255f, 91 / 255f)
            },
            new Color[] {
                new Color(156 / 255f, 39 / 255f, 176 / 255f),
                new Color(123 / 255f, 31 / 255f, 162 / 255f)
            },
            new Color[] {
                new Color(103 / 255f, 58 / 255f, 183 / 255f),
                new Color(81 / 255f, 45 / 255f, 168 / 255f)
            },
            new Color[] {
                new Color(63 / 255f, 81 / 255f, 181 / 255f),
                new Color(48 / 255f, 63 / 255f, 159 / 255f)
            },
            new Color[] {
                new Color(33 / 255f, 150 / 255f, 243 / 255f),
                new Color(25 / 255f, 118 / 255f, 210 / 255f)
            },
            new Color[] {
                new Color(3 / 255f, 169 / 255f, 244 / 255f),
                new Color(2 / 255f, 136 / 255f, 209 / 255f)
            },
            new Color[] {
                new Color(0 / 255f, 188 / 255f, 212 / 255f),
                new Color(0 / 255f, 151 / 255f, 167 / 255f)
            },
            new Color[] {
                new Color(0 / 255f, 150 / 255f, 136 / 255f),
                new Color(0 / 255f, 121 / 255f, 107 / 255f)
            },
            new Color[] {
                new Color(76 / 255f, 175 / 255f, 80 / 255f),
                new Color(56 / 255f, 142 / 255f, 60 / 255f)
            },
            new Color[] {
                new Color(139 / 255f, 195 / 255f, 74 / 255f),
                new Color(104 / 255f, 159 / 255f, 56 / 255f)
            },
            new Color[] {
                new Color(205 / 255f, 220 / 255f, 57 / 255f),
                new Color(175 / 255f, 180 / 255f, 43 / 255f)
            },
            new Color[] {
                new Color(255 / 255f, 235 / 255f, 59 / 255f),
                new Color(251 / 255f, 192 / 255f, 45 / 255f)
            },
            new Color[] {
                new Color(255 / 255f, 193 / 255f, 7 / 255f),
                new Color(255 / 255f, 160 / 255f, 0 / 255f)
            },
            new Color[] {
                new Color(255 / 255f, 152 / 255f, 0 / 255f),
                new Color(245 / 255f, 124 / 255f, 0 / 255f)
            },
            new Color[] {
                new Color(255 / 255f, 87 / 255f, 34 / 255f),
                new Color(230 / 255f, 74 / 255f, 25 / 255f)
            },
            new Color[] {
                new Color(183 / 255f, 28 / 255f, 28 / 255f),
                new Color(244 / 255f, 67 / 255f, 54 / 255f)
            }
        };
    }

    void Awake()
    {
        isGameOver = false;
        // The play button on the game over screen restarts through ReplayGame, which hides that
        // screen and runs Setup.
        uiElements.playButton.onClick.AddListener(ReplayGame);

        RotatingCircle circlePrefabScript = circlePrefab.GetComponent<RotatingCircle>();
        startArcWidth = circlePrefabScript.CircleMesh.circleWidth;
        startArcRadius = circlePrefabScript.CircleMesh.innerRadius;
        startArcEndAngle = circlePrefabScript.CircleMesh.endAngle;
        
        BuildFilledCircleMesh centerCircleMesh = centerCircle.GetComponent<BuildFilledCircleMesh>();
        centerRadius = centerCircleMesh.radius;

        circlesPooler = new NewObjectPoolerScript(circlePrefab, 7, true, true);

        movingDiskCricleMesh = movingDisk.GetComponent<BuildCircleMesh>();
        movingDiskRadius = movingDiskCricleMesh.innerRadius + movingDiskCricleMesh.circleWidth;

        // Ring spacing is 60% of the distance from the center circle's edge to the prefab's inner
        // radius; center 1 and prefab radius 2 give 0.6.
        arcsSpacing = (startArcRadius - centerRadius) * 0.6f;
        // MainMenu sets isGameOver so taps are ignored until Setup; m_Circles is still null here,
        // so ClearBoard touches no arcs.
        MainMenu();
    }

    private void Start()
    {
        if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.Initialize();
            lastTimeInterstetial = DataManager.Instance.GetCurrentTime();
        }
    }

    void ReplayGame()
    {
        uiElements.gameOverScreen.SetActive(false);
        Setup();
    }

    public void Setup()
    {
        IABHandler.Instance.CheckLoadInterstetial();
        AudioManager.Instance.RePlayGameMusic();
        shareUtils.Reset();
        isMoving = false;
        movingDisk.SetActive(true);
        shadowContainer.SetActive(true);
        circlesContainer.SetActive(true);
        uiElements.scoreText.gameObject.SetActive(true);

        currentNoCircles = 0;
        DataManager.Instance.CurrentScore = 0;
        UpdateCurrentScoreText();
        // -1 picks a random scheme and remembers it in prevSchemeIndex so GameOver can restore it.
        SetupColorScheme(-1);
        m_Circles = new RotatingCircle[NO_ARCS];

        // Arcs are created outermost first, so prevDirection and prevRotSpeed compare each arc
        // with its outer neighbour; none animate in, so radii are set at once.
        for (int index = NO_ARCS - 1; index >= 0; index--)
        {
            CreateCircle(index, false);
        }

        distanceToCenter = (startArcWidth + arcsSpacing) * NO_ARCS + arcsSpacing + movingDiskRadius / 2;
        // The outermost arc's rotation plus half its gap plus 90 degrees, in radians, puts the
        // disk in the middle of that gap.
        float angle = (m_Circles[NO_ARCS - 1].gameObject.transform.rotation.eulerAngles.z + (360 - m_Circles[NO_ARCS - 1].CircleMesh.endAngle) / 2 + 90) * Mathf.PI / 180;

        movingDisk.transform.position = new Vector3(distanceToCenter * Mathf.Cos(angle), distanceToCenter * Mathf.Sin(angle));
        // Parenting makes the disk rotate with the outermost arc until a tap detaches it.
        movingDisk.transform.SetParent(m_Circles[NO_ARCS - 1].transform);
        currentParentIndex = (NO_ARCS - 1);
        isGameOver = false;
    }

    void SetupColorScheme(int index)
    {
        int colId;
        if (index >= 0)
        {
            colId = index;
        }
        else
        {
            // Unity's integer Random.Range excludes its max, so this yields indices 0 to 15 and
            // never 16, the game over scheme.
            colId = Random.Range(0, colorSets.Count - 1);
            prevSchemeIndex = colId;
        }
        // Once a game over has happened, each target fades over about a third of a second;
        // otherwise colors are assigned directly.
        if (hadGameOver)
        {
            StartCoroutine(ColorSetCameraCoroutine(((Color[])colorSets[colId])[0]));
            StartCoroutine(ColorSetShadowCoroutine(((Color[])colorSets[colId])[1]));
            StartCoroutine(ColorSetTextCoroutine(((Color[])colorSets[colId])[1]));
        }
        else
        {
            Camera.main.backgroundColor = ((Color[])colorSets[colId])[0];
            shadowMaterial.SetColor("_Color", ((Color[])colorSets[colId])[1]);
            uiElements.scoreText.color = ((Color[])colorSets[colId])[1];
        }
    }

    /// <summary>
    /// Color.Lerp clamps t at 1, so with t = 3 × elapsed the color reaches endColor after about
    /// 0.33 s and the loop ends.
    /// </summary>
    IEnumerator ColorSetCameraCoroutine(Color endColor)
    {
        float startTime = Time.time;
        Color startColor = Camera.main.backgroundColor;
        Color currentColor = Camera.main.backgroundColor;

        while (currentColor != endColor)
        {
            currentColor = Color.Lerp(startColor, endColor, 3 * (Time.time - startTime));
            Camera.main.backgroundColor = currentColor;

            yield return null;
        }
    }

    /// <summary>
    /// Same timing as ColorSetCameraCoroutine, applied to the shadow material's _Color.
    /// </summary>
    IEnumerator ColorSetShadowCoroutine(Color endColor)
    {
        float startTime = Time.time;
        Color startColor = shadowMaterial.GetColor("_Color");
        Color currentColor = startColor;

        while (currentColor != endColor)
        {
            currentColor = Color.Lerp(startColor, endColor, 3 * (Time.time - startTime));
            shadowMaterial.SetColor("_Color", currentColor);

            yield return null;
        }
    }

    /// <summary>
    /// Same timing as ColorSetCameraCoroutine, applied to the score text.
    /// </summary>
    IEnumerator ColorSetTextCoroutine(Color endColor)
    {
        float startTime = Time.time;
        Color startColor = uiElements.scoreText.color;
        Color currentColor = startColor;

        while (currentColor != endColor)
        {
            currentColor = Color.Lerp(startColor, endColor, 3 * (Time.time - startTime));
            uiElements.scoreText.color = currentColor;

            yield return null;
        }
    }

    /// <summary>
    /// Takes an arc from the pool and gives it radius slot index, with inner radius centerRadius +
    /// (startArcWidth + arcsSpacing) × index + arcsSpacing; speed, size and oscillation come from
    /// the chance tables after currentNoCircles is incremented.
    /// </summary>
    void CreateCircle(int index, bool animate)
    {
        currentNoCircles++;
        float randomSpeedCheck = 35;
        Vector3 spaceCircleChance = GetChanceFrom(randomOscilateChances);
        Vector3 maxSpeedChance = GetChanceFrom(randomMaxSpeedChance);
        float initialRotationMaxSpeed = maxSpeedChance.y;

        float circleRadiusCoeff = (startArcWidth + arcsSpacing) * index + arcsSpacing;
        RotatingCircle rotatingCircle = circlesPooler.GetPooledObject().GetComponent<RotatingCircle>();

        rotatingCircle.RotationSpeed = Random.Range(0f, initialRotationMaxSpeed);
        rotatingCircle.Direction = Random.Range(0, 2) > 0;
        // If the direction matches the previous arc and the speed is within 35 of it, the
        // direction flips, and when both speeds are under 35 the speed also gains 35. For example,
        // previous 20 and new 10 in the same direction become the opposite direction at 45.
        if (rotatingCircle.Direction == prevDirection && prevRotSpeed - randomSpeedCheck < rotatingCircle.RotationSpeed && prevRotSpeed + randomSpeedCheck > rotatingCircle.RotationSpeed)
        {
            rotatingCircle.Direction = !rotatingCircle.Direction;
            if (prevRotSpeed < randomSpeedCheck && rotatingCircle.RotationSpeed < randomSpeedCheck)
            {
                rotatingCircle.RotationSpeed += randomSpeedCheck;
            }
        }
        prevDirection = rotatingCircle.Direction;
        prevRotSpeed = rotatingCircle.RotationSpeed;

        Vector3 randomArcSize = GetChanceFrom(randomMaxAngleSize);
        // Assign random space based on score
        rotatingCircle.CircleMesh.endAngle = Random.Range(randomArcSize.y, randomArcSize.z);

        rotatingCircle.SpaceStartAngle = rotatingCircle.CircleMesh.endAngle;
        float rotationStartAngle = Random.Range(0f, 359f);
        // Subtracting half the gap from the random rotation centers the gap on rotationStartAngle.
        rotatingCircle.StartAngle = rotationStartAngle + (rotatingCircle.CircleMesh.endAngle - 360) / 2.0f;
        rotatingCircle.GameController = this;

        rotatingCircle.gameObject.transform.position = Vector3.zero;
        // If we animate the enter transition, start with radium at 0
        if (animate)
        {
            rotatingCircle.CircleCollider.radius = 0f;
        }
        else
        { // Otherwise radius and collider will be set in last moment, before activating it
            rotatingCircle.CircleMesh.innerRadius = centerRadius + circleRadiusCoeff;
            // The collider reaches a fifth of the ring width beyond the inner radius.
            rotatingCircle.CircleCollider.radius = rotatingCircle.CircleMesh.innerRadius + (rotatingCircle.CircleMesh.circleWidth / 5);
        }

        rotatingCircle.gameObject.SetActive(true);

        // If already have oscilated space, start almost randomly
        if (Random.Range(0, 10) < spaceCircleChance.y && spaceCircleChance.z > rotatingCircle.CircleMesh.endAngle)
        {
            // Oscillation needs a random 0–9 below y (3 in 10 for row (12,3,340)) and a z larger
            // than the arc size.
            rotatingCircle.SpaceOscilationSpeed = Random.Range(1f, 3.5f);
            rotatingCircle.OscilateSpace(spaceCircleChance.z);
        }
        rotatingCircle.CircleMeshRenderer.material = circleMaterial;

        if (animate)
        {
            // The new arc starts at the center circle's edge and grows out to slot 0.
            rotatingCircle.CircleMesh.innerRadius = centerRadius;
            rotatingCircle.AnimateEnterToRadius(centerRadius + circleRadiusCoeff);

        }

        m_Circles[index] = rotatingCircle;
    }

    /**
        Arg: a vector list of chances for each level, with x storing the  level score, along with y and z for chances values
        Return: return the chances for the current level
    */
    public Vector3 GetChanceFrom(Vector3[] chancesArray)
    {
        // Scans from the last row down to row 1 and returns the first whose x ≤ currentNoCircles,
        // falling back to row 0; with 15 circles and randomOscilateChances, rows 35 and 20 fail
        // and (12,3,340) is returned, so rows must be sorted by x.
        Vector3 vector = chancesArray[0];
        for (int index = chancesArray.Length - 1; index > 0; index--)
        {
            if (currentNoCircles >= chancesArray[index].x)
            {
                vector = chancesArray[index];
                break;
            }
        }
        return vector;
    }

    protected virtual void OnEnable()
    {
        // Hook into the OnFingerDown event
        LeanTouch.OnFingerDown += OnFingerDown;
    }

    protected virtual void OnDisable()
    {
        // Unhook the OnFingerDown event
        LeanTouch.OnFingerDown -= OnFingerDown;
    }
    public void OnFingerDown(LeanFinger finger)
    {
        if (!isMoving)
        {
            // Shrinks the disk to 90% as press feedback; OnTapEnd or moveDiskCoroutineTo restores
            // full scale.
            movingDisk.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }
        OnFingerTap(finger);
    }

    // Trigger movement of arcs when Finger is touched
    public void OnFingerTap(LeanFinger finger)
    {
        // isMoving is set by the arc coroutines, so taps during a move are ignored.
        if (!isMoving && !isGameOver)
        {
            AudioManager.Instance.PlayCircleMoved();
            processedCircles = 0;
            // Detached so the disk stays put in world space while the arcs grow around it.
            movingDisk.transform.SetParent(null);

            for (int i = 0; i < NO_ARCS; i++)
            {
                StartCoroutine(moveArcsCoroutine(i));
            }
        }
    }


    public void SetMoveDiskPos()
    {
        GameObject containerParent = movingDisk.transform.parent.gameObject;
        float angle;
        // Angular offset in degrees, movingDiskRadius × 17 over the inner radius of the next inner
        // arc (or of the parent at index 0), so smaller rings give larger offsets.
        float disp = movingDiskRadius * 17 / (currentParentIndex >= 1 ? m_Circles[currentParentIndex - 1] : containerParent.GetComponent<RotatingCircle>()).CircleMesh.innerRadius;

        if (currentParentIndex >= 1)
        {
            // Aims at the far edge of the inner arc's gap, less disp; the index 0 branch aims at
            // the middle of the parent's gap instead.
            angle = (m_Circles[currentParentIndex - 1].transform.rotation.eulerAngles.z + (360 - m_Circles[currentParentIndex - 1].CircleMesh.endAngle) - disp + 90) * Mathf.PI / 180;
        }
        else
        {
            RotatingCircle circleScript = containerParent.GetComponent<RotatingCircle>();
            angle = (circleScript.transform.rotation.eulerAngles.z + (360 - circleScript.CircleMesh.endAngle) / 2 - disp + 90) * Mathf.PI / 180;
        }

        // Moves the disk 12 units inward before placing it.
        distanceToCenter -= 12;
        movingDisk.transform.position = new Vector3(distanceToCenter * Mathf.Cos(angle), distanceToCenter * Mathf.Sin(angle));
        // At index 1 or more the disk moves to the inner arc and the arc it left is deactivated;
        // at index 0 it stays on its parent.
        if (currentParentIndex >= 1)
        {
            movingDisk.transform.SetParent(m_Circles[currentParentIndex - 1].transform);
            currentParentIndex -= 1;            
            containerParent.SetActive(false);
        }
    }

    IEnumerator moveDiskCoroutineTo()
    {
        // Vector3.Angle gives 0 to 180 degrees, and the sign of the y component extends it to -180
        // to 180 before conversion to radians.
        Vector3 newDirection = movingDisk.transform.position;
        float angle = Vector3.Angle(newDirection, Vector3.right);
        float signAngle = Mathf.Sign(Vector3.Dot(newDirection, Vector3.up));
        float finalAngle = signAngle * angle * Mathf.PI / 180;

        if (currentParentIndex > 0)
        {
            // Same slot distance formula as in Setup, for slot currentParentIndex.
            float newDistanceToCenter = (startArcWidth + arcsSpacing) * (currentParentIndex) + arcsSpacing + movingDiskRadius / 2;
            Vector3 targetPosition = new Vector3(
                newDistanceToCenter * Mathf.Cos(finalAngle),
                newDistanceToCenter * Mathf.Sin(finalAngle));
            Vector3 startPosition = movingDisk.transform.position;
            float startTime = Time.time;
            movingDisk.transform.SetParent(null);
            isMoving = true;
            while (Vector3.Distance(movingDisk.transform.position, targetPosition) >= 0.05f)
            {
                // t = 20 × elapsed, about 0.05 s; the loop stops within 0.05 units and the
                // position then snaps.
                movingDisk.transform.position = Vector3.Lerp(startPosition, targetPosition, (Time.time - startTime) * 20);
                yield return null;
            }
            movingDisk.transform.position = targetPosition;
            movingDisk.transform.SetParent(m_Circles[currentParentIndex - 1].transform);

            currentParentIndex -= 1;
            isMoving = false;
        }
        movingDisk.transform.localScale = Vector3.one;
        yield return null;
    }

    IEnumerator moveArcsCoroutine(int index)
    {
        isMoving = true;
        // Each arc moves out one slot, index i to the radius of slot i + 1, so the outermost goes
        // past the board before OnTapEnd removes it.
        float targetRadius = centerRadius + (startArcWidth + arcsSpacing) * (index + 1) + arcsSpacing;
        float startRadius = m_Circles[index].CircleMesh.innerRadius;
        float startTime = Time.time;

        if (index == 0)
        {
            // The innermost arc may still be running its enter animation from CreateCircle(0,
            // true), which is stopped before this coroutine drives innerRadius.
            m_Circles[index].StopEnterToRadius();            
        }

        // t = 10 × elapsed, about 0.1 s; a game over ends the loop early and the radius then snaps
        // to its target.
        while (!isGameOver && targetRadius - m_Circles[index].CircleMesh.innerRadius >= 0.05f)
        {
            m_Circles[index].CircleMesh.innerRadius = Mathf.Lerp(startRadius, targetRadius, (Time.time - startTime) * 10);
            m_Circles[index].CircleCollider.radius = m_Circles[index].CircleMesh.innerRadius + (m_Circles[index].CircleMesh.circleWidth / 5);
            yield return null;
        }        
        m_Circles[index].CircleMesh.innerRadius = targetRadius;

        // Wait till all circles move, then trigger End Tap
        if (++processedCircles >= NO_ARCS && !isGameOver)
        {
            // Only the last coroutine to finish calls OnTapEnd, and not after a game over.
            OnTapEnd();
        }
    }

    public void OnTapEnd()
    {
        movingDisk.transform.localScale = Vector3.one;
        // Index NO_ARCS - 2 becomes the outermost entry after the shift below, so the disk stays
        // on the new outer arc.
        movingDisk.transform.SetParent(m_Circles[NO_ARCS - 2].transform);
        m_Circles[NO_ARCS - 1].CircleMeshRenderer.material = circleDisappearMaterial;
        m_Circles[NO_ARCS - 1].AnimateExit();

        // Shifting up keeps index equal to radius slot, since every arc has just grown by one
        // slot.
        for (int i = NO_ARCS - 1; i > 0; i--)
        {
            m_Circles[i] = m_Circles[i - 1];
        }

        CreateCircle(0, true);

        // Cleared only after the new arc exists, so the next tap sees a full m_Circles.
        isMoving = false;
    }

    public void UpdateCurrentScoreText()
    {
        uiElements.scoreText.text = DataManager.Instance.CurrentScore + string.Empty;
    }

    public void CheckCollision(RotatingCircle rotArc)
    {
        // Oscillation is stopped before the gap bounds are read.
        if (rotArc.IsOscilatingSpace)
        {
            rotArc.StopOscilationSpace();
        }

        // The gap spans rotation + 90 to rotation + gap + 90 degrees, narrowed by 3 degrees on
        // each side; if either bound passes 360, both shift down together.
        float rotArcEndAngle = rotArc.transform.rotation.eulerAngles.z + (360 - rotArc.CircleMesh.endAngle) + 90;
        float rotArcStartAngle = rotArc.transform.rotation.eulerAngles.z + 90;
        rotArcEndAngle -= 3;
        rotArcStartAngle += 3;

        if (rotArcEndAngle > 360 || rotArcStartAngle > 360)
        {
            rotArcEndAngle -= 360;
            rotArcStartAngle -= 360;
        }

        Vector3 newDirection = movingDisk.transform.position;
        float angle = Vector3.Angle(newDirection, Vector3.right);
        float signAngle = Mathf.Sign(Vector3.Dot(newDirection, Vector3.up));
        float finalAngle = signAngle * angle;
        // Moves the disk angle into 0 to 360 when both bounds are nonnegative. For rotation 100
        // and endAngle 330 the bounds are 193 and 217, so a disk at -150 becomes 210 and scores.
        if (finalAngle < 0 && rotArcEndAngle >= 0 && rotArcStartAngle >= 0)
        {
            finalAngle += 360;
        }

        if (finalAngle < rotArcStartAngle || finalAngle > rotArcEndAngle)
        {
            AudioManager.Instance.PlayCircleHit();
            GameOver();
        }
        else
        {
            DataManager.Instance.CurrentScore += 1;
            UpdateCurrentScoreText();
        }
    }

    void GameOver()
    {
        AudioManager.Instance.StopGameMusic();
        // Fades to the game over scheme; ChangeColorSchemeDelaid restores prevSchemeIndex 1.1 s
        // later.
        SetupColorScheme(16);
        // Set before the animation so running arc coroutines stop and taps are ignored.
        isGameOver = true;
        DataManager.Instance.CompleteLevel();

        uiElements.mainMenuTitle.SetActive(false);
        uiElements.gameOverTitle.SetActive(true);
        uiElements.gameOverScore.text = string.Empty + DataManager.Instance.CurrentScore;
        uiElements.gameOverTopScore.text = string.Empty + DataManager.Instance.PlayerData.TopScore;

        StartCoroutine(GameOverAnimCoroutine());
        shadowContainer.SetActive(false);
        ChangeColorSchemeDelaid();
    }

    IEnumerator GameOverAnimCoroutine()
    {
        movingDisk.gameObject.SetActive(false);

        int i = NO_ARCS - 1;
        while (i >= 0)
        {
            m_Circles[i].GameOverEffect();
            i--;
        }

        // After 0.9 s an interstitial shows if at least 60 GetCurrentTime units have passed since
        // the last one, then the board clears.
        yield return new WaitForSeconds(0.9f);
        if(DataManager.Instance.GetCurrentTime() - lastTimeInterstetial >= 60) {
            lastTimeInterstetial = DataManager.Instance.GetCurrentTime();
            IABHandler.Instance.AdScript.ShowInterstitial();
        }

        ClearBoard();
    }

    void MainMenu()
    {
        isGameOver = true;
        ClearBoard();

        uiElements.mainMenuTitle.SetActive(true);
        uiElements.gameOverTitle.SetActive(false);
    }

    public void ClearBoard()
    {
        // Hides every arc and the play area and shows the game over screen, whose play button
        // leads back to Setup.
        hadGameOver = true;
        if (m_Circles != null)
        {
            for (int i = (NO_ARCS - 1); i >= 0; i--)
            {
                m_Circles[i].gameObject.SetActive(false);
            }
        }
        shadowContainer.SetActive(false);
        circlesContainer.SetActive(false);
        uiElements.scoreText.gameObject.SetActive(false);
        uiElements.gameOverScreen.SetActive(true);

        movingDisk.gameObject.SetActive(false);
    }

    void ChangeColorSchemeDelaid()
    {
        StartCoroutine(ChangeColorSchemeDelaidCoroutine());
    }

    IEnumerator ChangeColorSchemeDelaidCoroutine()
    {
        yield return new WaitForSeconds(1.1f);        
        SetupColorScheme(prevSchemeIndex);
    }
}
