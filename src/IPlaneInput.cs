/*
 * Abstract movement and network-sync base for a plane, placed on the same object as a
 * PlaneController and a Rigidbody2D. Derived input classes call UpdateLocalPosition with steering.
 * That method turns the velocity, moves the plane, keeps it inside the map bounds and flips the
 * sprite side, storing the result in realPosition and realRotation. UpdateTransform then copies
 * those values to the transform. GetSyncData and OnSync exchange the same keyed fields between
 * peers, and OnObjectCreate reads the spawn data packed by PlaneFactory before calling
 * PlaneController.Init. The SetNitro and SetSlower multipliers scale every step, and CanShot
 * limits firing per weapon type.
 */
using Dordevel.Multiplayer;
using UnityEngine;

[RequireComponent(typeof(PlaneController))]
[RequireComponent(typeof(Rigidbody2D))]
public abstract class IPlaneInput : MultiplayerObject
{
    /// <summary>
    /// Scales both the turn added on each UpdateLocalPosition call and the distance moved on each
    /// call.
    /// </summary>
    protected const float BASE_SPEED = 0.1f;
    /// <summary>
    /// Direction of travel. UpdateLocalPosition normalizes it after adding steering, so its length
    /// does not set the speed.
    /// </summary>
    public Vector3 m_Velocity { get; protected set; }
    /// <summary>
    /// Stays zero until PlaneController.Init passes the current map's bounds through SetMapBounds.
    /// </summary>
    protected Rect m_MapBounds;
    protected PlaneController planeController;
    protected Rigidbody2D rigidBody;
    /// <summary>
    /// Authoritative position and rotation. The transform mirrors them through UpdateTransform, and
    /// GetSyncData sends these values rather than the transform's.
    /// </summary>
    protected Vector2 realPosition = Vector3.zero;
    public string nickname = null;
    protected float realRotation = 0;
    /// <summary>
    /// Restores a rightward unit velocity and normal speed but keeps the current position.
    /// PlaneController.Init calls it after SetPosition so the new spawn point is what gets read
    /// back from the transform. Nitro and slower are reset as plain fields here, so their smoke is
    /// stopped separately through SetNitro and SetSlower.
    /// </summary>
    public virtual void Reset()
    {
        transform.eulerAngles = Vector3.zero;
        m_Velocity = new Vector3(1, 0);
        m_Nitro = 1;
        m_Slower = 1;
        realPosition = transform.position;
        realRotation = transform.eulerAngles.z;
        UpdateTransform();
    }

    private void Awake()
    {
        planeController = GetComponent<PlaneController>();
        rigidBody = GetComponent<Rigidbody2D>();
        realPosition = transform.position;
        realRotation = transform.eulerAngles.z;
    }

    private void Start()
    {
        planeController.planeVisual.SwapDirection(true);
        // This velocity is speed-scaled, not unit length. Reset replaces it with (1, 0), and
        // UpdateLocalPosition normalizes it in either case.
        m_Velocity = Vector3.right * BASE_SPEED * planeController.planeBuilder.speedCoeff * m_Nitro * m_Slower;
    }

    /// <summary>
    /// Last fire time for each weapon type, indexed by the enum's integer value. Slot 0 holds the
    /// time for normal fire.
    /// </summary>
    private float[] lastShotTime;
    /// <summary>
    /// Returns 1 and records the time when a shot may be fired now, otherwise 0; needShot 0 always
    /// gives 0. The first request only allocates the timers and is allowed without recording a
    /// time. Extra fire uses the current non-machine-gun weapon's own delay. Normal fire uses slot
    /// 0 with its delay multiplied by shootSpeed, so a 0.2 s delay with shootSpeed 0.5 allows a
    /// shot every 0.1 s.
    /// </summary>
    protected int CanShot(int needShot, bool extra)
    {
        if (needShot == 0)
        {
            return 0;
        }
        if (lastShotTime == null)
        {
            lastShotTime = new float[System.Enum.GetNames(typeof(Constants.WeaponType)).Length];
            return 1;
        }
        if (extra)
        {
            if (planeController.planeWeapon.currentWeapon != null && planeController.planeWeapon.currentWeapon.type != Constants.WeaponType.MachineGun
                && Time.time > lastShotTime[(int)planeController.planeWeapon.currentWeapon.type] + Constants.weaponDelay[(int)planeController.planeWeapon.currentWeapon.type])
            {
                lastShotTime[(int)planeController.planeWeapon.currentWeapon.type] = Time.time;
                return 1;
            }
        }
        else
        {
            if (Time.time > lastShotTime[0] + Constants.weaponDelay[0] * planeController.planeBuilder.shootSpeed)
            {
                lastShotTime[0] = Time.time;
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Speed multiplier applied in UpdateLocalPosition: 2 with nitro, 1 without.
    /// </summary>
    float m_Nitro = 1;
    /// <summary>
    /// If planeController is not cached yet, only the multiplier changes. Simulate(0) before Play
    /// restarts each smoke system from its start, and a system that is already playing is left
    /// alone.
    /// </summary>
    public void SetNitro(bool enabled)
    {
        m_Nitro = enabled ? 2 : 1;
        if (planeController != null)
        {
            if (enabled)
            {
                if (planeController.smokeNitro1 != null && planeController.smokeNitro1.isPlaying == false)
                {
                    planeController.smokeNitro1.Simulate(0);
                    planeController.smokeNitro1.Play();
                }
                if (planeController.smokeNitro2 != null && planeController.smokeNitro2.isPlaying == false)
                {
                    planeController.smokeNitro2.Simulate(0);
                    planeController.smokeNitro2.Play();
                }
            }
            else
            {
                if (planeController.smokeNitro1 != null)
                {
                    planeController.smokeNitro1.Stop();
                }
                if (planeController.smokeNitro2 != null)
                {
                    planeController.smokeNitro2.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Halves the step while active. The factors multiply, so nitro and slower together give 2 ×
    /// 0.5 = 1, which is normal speed.
    /// </summary>
    float m_Slower = 1;
    public void SetSlower(bool enabled)
    {
        m_Slower = enabled ? 0.5f : 1.0f;
        if (planeController != null)
        {
            if (enabled)
            {
                if (planeController.smokeSlower != null && planeController.smokeSlower.isPlaying == false)
                {
                    planeController.smokeSlower.Simulate(0);
                    planeController.smokeSlower.Play();
                }
            }
            else
            {
                if (planeController.smokeSlower != null)
                {
                    planeController.smokeSlower.Stop();
                }
            }
        }
    }

    public void SetMapBounds(Rect mapBounds)
    {
        m_MapBounds = mapBounds;
    }
    
    /// <summary>
    /// Unpacks the spawn fields written by PlaneFactory.CreatePlane and initializes the plane. With
    /// null data the plane is still registered with the game controller but is not initialized.
    /// </summary>
    public override void OnObjectCreate(JSONObject dataObj)
    {       
        if (dataObj != null)
        {
            int teamId = (int)dataObj.GetField("teamId").n;
            bool isBot = dataObj.GetField("isBot").b;
            PlaneBuilder pb = PlaneBuilder.CreateFromStringData(dataObj.GetField("pbString").str);
            int spawnPos = (int)dataObj.GetField("spawnPos").n;

            planeController.Init(teamId, isBot, pb, spawnPos);
            UpdateTransform();
        }
        GameControllerChooser.instance.gameController.RegisterPlane(planeController);
    }

    /// <summary>
    /// Applies a peer's state. Every key read here must match one written by GetSyncData, and
    /// numbers are decoded with Round.GetFloat from the longs the sender produced with
    /// Round.GetLong.
    /// </summary>
    protected override void OnSync(JSONObject json)
    {
        if (json != null)
        {
            float x = Round.GetFloat(json.GetField("x").n);
            float y = Round.GetFloat(json.GetField("y").n);
            SetPosition(new Vector3(x, y, 0), Round.GetFloat(json.GetField("r").n));
            m_Velocity = new Vector3(Round.GetFloat(json.GetField("vx").n), Round.GetFloat(json.GetField("vy").n), 0);
            m_Slower = Round.GetFloat(json.GetField("slower").n);
            m_Nitro = Round.GetFloat(json.GetField("nitro").n);
            planeController.SetHealth(Round.GetFloat(json.GetField("h").n));
            planeController.planeVisual.SwapDirection(json.GetField("toRight").b);
            planeController.body.SetPartHealth(Round.GetFloat(json.GetField("body").n));
            planeController.tail.SetPartHealth(Round.GetFloat(json.GetField("tail").n));
            planeController.wings.SetPartHealth(Round.GetFloat(json.GetField("wings").n));
            planeController.engine.SetPartHealth(Round.GetFloat(json.GetField("engine").n));
            planeController.engineCover.SetPartHealth(Round.GetFloat(json.GetField("engineCover").n));            
            planeController.cabin.SetPartHealth(Round.GetFloat(json.GetField("cabin").n));
            int weaponTypeValue = (int)json.GetField("wType").n;
            // A weapon value outside the enum falls back to the machine gun instead of being cast
            // to an undefined member.
            Constants.WeaponType weaponType = System.Enum.IsDefined(typeof(Constants.WeaponType), weaponTypeValue)
                ? (Constants.WeaponType)weaponTypeValue
                : Constants.WeaponType.MachineGun;
            int ammoCount = (int)json.GetField("wAmmo").n;
            planeController.planeWeapon.SetWeapon(weaponType, ammoCount);
        }
    }
    /// <summary>
    /// Packs position, velocity, speed multipliers, health, facing, each part's health and the
    /// weapon state. Floats are sent as longs through Round.GetLong.
    /// </summary>
    protected override JSONObject GetSyncData()
    {
        JSONObject json = new JSONObject();
        json.AddField("x", Round.GetLong(realPosition.x));
        json.AddField("y", Round.GetLong(realPosition.y));
        json.AddField("vx", Round.GetLong(m_Velocity.x));
        json.AddField("vy", Round.GetLong(m_Velocity.y));
        json.AddField("slower", Round.GetLong(m_Slower));
        json.AddField("nitro", Round.GetLong(m_Nitro));
        json.AddField("r", Round.GetLong(realRotation));
        json.AddField("h", Round.GetLong(planeController.health));
        json.AddField("toRight", planeController.planeVisual.isToRight);
        json.AddField("body", Round.GetLong(planeController.body.partHealth));
        json.AddField("tail", Round.GetLong(planeController.tail.partHealth));
        json.AddField("wings", Round.GetLong(planeController.wings.partHealth));
        json.AddField("engine", Round.GetLong(planeController.engine.partHealth));
        json.AddField("engineCover", Round.GetLong(planeController.engineCover.partHealth));
        json.AddField("cabin", Round.GetLong(planeController.cabin.partHealth));
        // A plane with no current weapon is reported as carrying the machine gun, which matches
        // the fallback in OnSync.
        if (planeController.planeWeapon.currentWeapon == null)
        {
            json.AddField("wType", (int)Constants.WeaponType.MachineGun);
        } else    
        {
            json.AddField("wType", (int)planeController.planeWeapon.currentWeapon.type);
        }
        json.AddField("wAmmo", planeController.planeWeapon.ammoCount);
        return json;
    }

    /// <summary>
    /// Tints the body sprite to half opacity while the owner is disconnected; OnOwnerConnected
    /// restores full opacity.
    /// </summary>
    public override void OnOwnerDisconnected()
    {
        if (planeController.body != null)
        {
            planeController.body.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        } 
    }

    public override void OnOwnerConnected()
    {
        if (planeController.body != null)
        {
            planeController.body.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        } 
    }

    /// <summary>
    /// x and y give the steering direction, and only their direction matters because the vector is
    /// normalized. coords and rotation are the plane's current position and angle. The results are
    /// stored in realPosition and realRotation, not returned.
    /// </summary>
    protected void UpdateLocalPosition(long x, long y, Vector3 coords, float rotation)
    {
        Vector3 direct = new Vector3(x, y, 0).normalized;
        float angle = Vector3.Angle(direct, m_Velocity);
        // Steering within 5 degrees of straight back would nearly cancel the velocity when added,
        // so it is turned 10 degrees to force a definite turn.
        if (Mathf.Abs(angle - 180) < 5.0)
        {
            direct = Quaternion.Euler(0, 0, 10) * direct;
        }

        // Near an edge, the steering component pointing further out is dropped. Side edges lie at
        // the full half width from the centre, while top and bottom lie at 0.4 of the height, so a
        // map 100 high has its ceiling 40 above the centre.
        if (coords.x > m_MapBounds.center.x + m_MapBounds.size.x / 2 && direct.x > 0)
        {
            direct = new Vector3(0, direct.y);
        }
        else if (coords.x < m_MapBounds.center.x - m_MapBounds.size.x / 2 && direct.x < 0)
        {
            direct = new Vector3(0, direct.y);
        }

        if (coords.y > m_MapBounds.center.y + m_MapBounds.size.y * 0.4f && direct.y > 0)
        {
            direct = new Vector3(direct.x, 0);
        }
        else if (coords.y < m_MapBounds.center.y - m_MapBounds.size.y * 0.4f && direct.y < 0)
        {
            direct = new Vector3(direct.x, 0);
        }
        
        // Each call bends the unit velocity by at most 0.1 × angSpeedCoeff before renormalizing,
        // so a higher tail coefficient turns faster.
        m_Velocity = (m_Velocity + direct * BASE_SPEED * planeController.planeBuilder.angSpeedCoeff).normalized;
        // Distance per call is 0.1 × speedCoeff × nitro × slower. With speedCoeff 1 and nitro on,
        // that is 0.2 units.
        coords += m_Velocity * BASE_SPEED * planeController.planeBuilder.speedCoeff * m_Nitro * m_Slower;
        // Past a side edge while still heading out, the horizontal velocity is mirrored and the
        // sprite turns to face back into the map.
        if (coords.x > m_MapBounds.center.x + m_MapBounds.size.x / 2)
        {
            if (m_Velocity.x > 0)
            {
                m_Velocity = new Vector3(-m_Velocity.x, m_Velocity.y);
                planeController.planeVisual.SwapDirection(false);
            }
        }
        else if (coords.x < m_MapBounds.center.x - m_MapBounds.size.x / 2)
        {
            if (m_Velocity.x < 0)
            {
                m_Velocity = new Vector3(-m_Velocity.x, m_Velocity.y);
                planeController.planeVisual.SwapDirection(true);
            }
        }

        // Past the top or bottom band while still heading out, the vertical velocity is scaled by
        // 0.8 divided by the current speed multiplier. With speedCoeff 1 and no nitro or slower it
        // keeps 0.8 of its value; with nitro it keeps 0.4. The next call renormalizes the vector.
        if (coords.y > m_MapBounds.center.y + m_MapBounds.size.y * 0.4f)
        {
            if (m_Velocity.y > 0)
            {
                m_Velocity = new Vector3(m_Velocity.x, m_Velocity.y * 0.8f / (planeController.planeBuilder.speedCoeff * m_Nitro * m_Slower));
            }
        }
        else if (coords.y < m_MapBounds.center.y - m_MapBounds.size.y * 0.4f)
        {
            if (m_Velocity.y < 0)
            {
                m_Velocity = new Vector3(m_Velocity.x, m_Velocity.y * 0.8f / (planeController.planeBuilder.speedCoeff * m_Nitro * m_Slower));
            }
        }
                
        // The angle comes from the velocity and is mapped into 0–360. The sprite faces left when
        // the angle enters 100–180 from below 100, or 180–260 from 260 or above. It faces right
        // when the angle enters 280–360 from below 280, or 0–80 from 80 or above. The gaps keep
        // near-vertical flight from flickering: going from 95 to 105 faces left, and from 85 to 75
        // faces right.
        float oldRotation = rotation;
        rotation = Mathf.Atan2(m_Velocity.y, m_Velocity.x) * Mathf.Rad2Deg;
        if (rotation < 0)
        {
            rotation += 360;
        }
        if (rotation < 260 && rotation > 180 && oldRotation >= 260
            || rotation >= 100 && rotation < 180 && oldRotation < 100)
        {
            planeController.planeVisual.SwapDirection(false);
        } else 
        if (rotation >= 280 && rotation < 360 && oldRotation < 280
            || rotation < 80 && rotation > 0 && oldRotation >= 80)
        {
            planeController.planeVisual.SwapDirection(true);
        }
        

        realPosition = new Vector2(coords.x, coords.y);
        realRotation = rotation;
        UpdateTransform();
    }

    /// <summary>
    /// Leaves the transform alone once the plane is dead. Otherwise it copies the stored position
    /// and angle, and for the locally owned plane moves the camera after it.
    /// </summary>
    protected void UpdateTransform()
    {
        if (planeController != null && planeController.isDead)
        {
            return;
        }
        transform.position = new Vector2(realPosition.x, realPosition.y);
        transform.eulerAngles = new Vector3(0, 0, realRotation);
        
        if (isMine)
        {
            CameraController.instance.MoveCamera(false); 
        }
    }

    /// <summary>
    /// The stored values change even for a dead plane, but then they do not reach the transform.
    /// </summary>
    public void SetPosition(Vector3 pos, float rotation)
    {
        realPosition = new Vector2(pos.x, pos.y);
        realRotation = rotation;
        UpdateTransform();
    }

    /// <summary>
    /// Code 0 is the death message that PlaneController.SetHealth sends as "team~owner". A team
    /// that cannot be parsed becomes 0, and a missing owner becomes null. On a plane already marked
    /// dead, SetHealth skips its death branch, so the message only re-clamps health.
    /// </summary>
    public override void OnMessageRecieved(int code, string data)
    {
        switch (code)
        {
            case 0:
                string[] contents = (data ?? string.Empty).Split(new char[] { '~' });
                int teamId = 0;
                int.TryParse(contents[0], out teamId);
                planeController.SetHealth(0, teamId, contents.Length > 1 ? contents[1] : null);
                break;
        }
    }
}
