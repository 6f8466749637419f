/*
 * Holds the central state of one plane: team, bot flag, health, part builder and child parts, plus
 * lazily attached PlaneVisual and PlaneWeapon components. Init places the plane at its map spawn
 * point and resets health, input, parts and effects. The parameterless overload reruns Init to
 * respawn with the same settings. SetHealth is the single path for health changes: it toggles
 * damage smoke at 50% and 20% of full health. On the first drop to zero it reports the kill,
 * starts the fall and broadcasts the death to peers.
 */
using UnityEngine;

[RequireComponent(typeof(IPlaneInput))]
public class PlaneController : MonoBehaviour
{
    public GameObject smokeBack;
    public GameObject smokeEngine;

    private GameObject m_Effect;

    public ParticleSystem smokeNitro1;
    public ParticleSystem smokeNitro2;
    public ParticleSystem smokeSlower;
    
    public PlanePartController body;
    public PlanePartController tail;
    public PlanePartController engine;
    public PlanePartController engineCover;
    public PlanePartController wings;
    public PilotController pilot;
    public PlanePartController cabin;
    int m_SpawnPos;

    public Transform gunPosition;


    public bool isInitied { get; private set; }
    public bool isBot { get; private set; }
    public float health { get; private set; }
    public bool isDead { get; private set; }
    public PlaneBuilder planeBuilder { get; private set; }
    public int teamId { get; private set; }
    public IPlaneInput planeInput { get; private set; }
    /// <summary>
    /// Smoke thresholds, recomputed from the builder's health on every Init.
    /// </summary>
    float m_50OfHealth, m_20OfHealth;

    PlaneVisual m_PlaneVisual;
    /// <summary>
    /// Created on first access with GetOrAddComponent, so the component need not be on the object
    /// in advance.
    /// </summary>
    public PlaneVisual planeVisual
    {
        get
        {
            if (m_PlaneVisual == null)
            {
                m_PlaneVisual = transform.GetOrAddComponent<PlaneVisual>();
            }
            return m_PlaneVisual;
        }
    }

    PlaneWeapon m_PlaneWeapon;
    public PlaneWeapon planeWeapon
    {
        get
        {
            if (m_PlaneWeapon == null)
            {
                m_PlaneWeapon = transform.GetOrAddComponent<PlaneWeapon>();
            }
            return m_PlaneWeapon;
        }
    }
        
    /// <summary>
    /// Registers with the game controller as soon as the object exists, and starts with both smokes
    /// hidden.
    /// </summary>
    private void Awake()
    {
        isInitied = false;
        GameControllerChooser.instance.gameController.RegisterPlane(this);
        smokeBack.SetActive(false);
        smokeEngine.SetActive(false);
    }

    /// <summary>
    /// Respawns with the values stored by the last full Init.
    /// </summary>
    public void Init()
    {
        Init(teamId, isBot, planeBuilder, m_SpawnPos);
    }

    public void Init(int teamId, bool isBot, PlaneBuilder builder, int spawnPos)
    {
        planeBuilder = builder;

        gameObject.SetActive(true);
        // Must be cleared before planeInput.SetPosition below. UpdateTransform skips dead planes,
        // so otherwise the spawn position would never reach the transform.
        isDead = false;
        m_SpawnPos = spawnPos;
        this.isBot = isBot;
        planeInput = gameObject.GetComponent<IPlaneInput>();
        var map = MapController.instance;
        Vector3 pos = Vector3.zero;
        // Without a loaded map, the plane spawns at the origin and its input keeps its previous
        // map bounds.
        if (map != null && map.GetCurrentMap() != null)
        {
            MapInfo mapInfo = map.GetCurrentMap();
            pos = mapInfo.GetSpawnPosition(m_SpawnPos);
            pos = new Vector3(pos.x, pos.y, 0);
            planeInput.SetMapBounds(mapInfo.bounds);
        } else
        {
            Debug.LogWarning("Map not inited!");
        }
        planeWeapon.Reset();
        // Thresholds must be set before SetHealth so it compares against this build; with builder
        // health 100 they are 50 and 20. Health already equals the value passed, so SetHealth sees
        // no crossing, and the smoke is hidden explicitly below.
        m_50OfHealth = builder.health * 0.5f;
        m_20OfHealth = builder.health * 0.2f;
        health = builder.health;
        SetHealth(health);

        // Death turns looping off, so it is turned back on for the respawned plane.
        smokeBack.GetComponentInChildren<ParticleSystem>().loop = true;
        smokeEngine.GetComponentInChildren<ParticleSystem>().loop = true;

        smokeBack.transform.SetParent(transform);
        smokeEngine.transform.SetParent(transform);
        smokeBack.transform.localPosition = Vector3.zero;
        smokeEngine.transform.localPosition = Vector3.zero;
        smokeBack.SetActive(false);
        smokeEngine.SetActive(false);
        planeVisual.SwapDirection(true);
        // SetPosition must come before Reset, because Reset reads its position back from the
        // transform.
        planeInput.SetPosition(pos, 0);
        planeInput.SetNitro(false);
        planeInput.SetSlower(false);
        planeInput.Reset();
        //get parts info
        pilot.InitPart(ShopItemsController.instance.GetItemById(builder.bodyId));
        body.InitPart(ShopItemsController.instance.GetItemById(builder.bodyId));
        tail.InitPart(ShopItemsController.instance.GetItemById(builder.tailId));
        engine.InitPart(ShopItemsController.instance.GetItemById(builder.engineId));
        engineCover.InitPart(ShopItemsController.instance.GetItemById(builder.engineCoverId));
        wings.InitPart(ShopItemsController.instance.GetItemById(builder.wingsId));
        cabin.InitPart(ShopItemsController.instance.GetItemById(builder.cabinId));
        planeVisual.propeller.Init(ShopItemsController.instance.GetItemById(builder.engineId));

        // The team id is assigned only here, after the parts are set up.
        this.teamId = teamId;
        isInitied = true;

        if (planeInput.isMine && !isBot)
        {
            CameraController.instance.SetTarget(this);
        }

        PlaneFalling fall = gameObject.GetComponent<PlaneFalling>();
        if (fall != null)
        {
            fall.enabled = false;
        }
        
        if (!isBot && planeInput.isMine)
        {
            SoundManager.Play("airplane", true, false);
        }

        // A bot with an empty nickname gets a generated one. Other planes take their owner's
        // nickname when the game controller knows it, and refresh the match stats list.
        if (isBot && (planeInput.nickname == string.Empty))
        {
            planeInput.nickname = PlayerInfo.GenerateNickname();
        } else
        if (GameControllerChooser.instance.gameController.userNicks != null && GameControllerChooser.instance.gameController.userNicks.ContainsKey(planeInput.owner)) {
            planeInput.nickname = GameControllerChooser.instance.gameController.userNicks[planeInput.owner];
            MatchStat.instance.SetList();
        }

        // While the map is preparing, the plane is shown only to its local human owner, and
        // SetVisible reveals it later. Otherwise the spawn effect plays at once.
        if (map != null && map.isPrepairing)
        {
            planeVisual.SetVisible(planeInput.isMine && !isBot);
        } else
        {
            StartEffect();
        }
    }

    public void SetVisible()
    {
        planeVisual.SetVisible(true);
    }

    /// <summary>
    /// Loads the spawn effect prefab once and reuses it, placing it at the plane and hiding it
    /// after 2 seconds.
    /// </summary>
    void StartEffect()
    {
        if (m_Effect == null)
        {
            m_Effect = GameObject.Instantiate(Resources.Load<GameObject>("SpawnEffect"));
        }
        m_Effect.SetActive(true);
        m_Effect.transform.position = transform.position;
        m_Effect.GetComponent<ParticleSystem>().Play();

        Invoke("HideEffect", 2);

    }

    void HideEffect()
    {
        m_Effect.SetActive(false);
    }

    /// <summary>
    /// Smoke changes compare the old health with the new value before it is stored, so each
    /// threshold is caught in both directions. With thresholds 50 and 20, dropping from 60 to 15
    /// shows both smokes, and going back to 55 hides both.
    /// </summary>
    public float SetHealth(float value, int bulletTeam = -1, string bulletOwner = null)
    {
        if (health >= m_50OfHealth && value < m_50OfHealth)
        {
            smokeBack.SetActive(true);
        }
        if (health >= m_20OfHealth && value < m_20OfHealth)
        {
            smokeEngine.SetActive(true);
        }

        if (health < m_50OfHealth && value >= m_50OfHealth)
        {
            smokeBack.SetActive(false);
        }
        if (health < m_20OfHealth && value >= m_20OfHealth)
        {
            smokeEngine.SetActive(false);
        }

        // Clamped to the range from 0 to the builder's health.
        health = Mathf.Clamp(value, 0, planeBuilder.health);

        if (planeInput.isMine && !isBot)
        {
            MessageBus.Send(MessageBus.Params.playerHealth, health);
        }
        // isDead makes this branch run once per life; later calls at zero only update health.
        if (health <= 0 && !isDead)
        {
            isDead = true;
            SoundManager.Play("falling", false, true);
            CameraController.instance.Shake();
            if (health <= 0)
            {
                MatchStat.instance.ReportKill(bulletOwner, bulletTeam, this);

                if (planeInput.isMine && !isBot)
                { //player dead
                    ScreenText.Show(Localizator.s("you_dead"), Color.red, transform.position);
                }
            }
            planeVisual.propeller.Stop();

            PlaneFalling fall = gameObject.GetComponent<PlaneFalling>();
            if (fall == null)
            {
                fall = gameObject.AddComponent<PlaneFalling>();
            }
            //turn off smoke loop
            smokeBack.GetComponentInChildren<ParticleSystem>().loop = false;
            smokeEngine.GetComponentInChildren<ParticleSystem>().loop = false;
            fall.enabled = true;
            // The fall starts with the current flight velocity, read before the input is reset.
            fall.Init(new Vector3(planeInput.m_Velocity.x, planeInput.m_Velocity.y, 0), this);
            planeInput.Reset();
            
            // Sends death code 0 as "team~owner", which IPlaneInput.OnMessageRecieved reads. With
            // the default arguments the text is "-1~", because a null string concatenates as
            // empty.
            planeInput.SendRPC(0, bulletTeam + "~" + bulletOwner, true, true);
        }
        return health;
    }

    /// <summary>
    /// Unregisters only if the game controller still exists, then stops the engine sound.
    /// </summary>
    private void OnDestroy()
    {                       
        if (GameControllerChooser.instance != null && GameControllerChooser.instance.gameController != null)
        {
            GameControllerChooser.instance.gameController.UnRegisterPlane(this);
        }
        SoundManager.Stop("airplane");
    }
}
