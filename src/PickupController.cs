/*
 * A pickup that drifts down each physics step until it is claimed or falls out of view. When a
 * live plane part touches it, only the offline game or the master client sends an RPC carrying the
 * plane owner's id. Every receiver of that message applies the pickup to the plane's body, either
 * a repair or a weapon change, then plays a one-time effect and destroys the pickup. The local
 * human player also gets on-screen text, experience, a bus message and a sound. Position travels
 * as x/y JSON through create and sync.
 */
using UnityEngine;
using UnityEngine.Events;
using Dordevel.Multiplayer;

public class PickupController : MultiplayerObject
{
    Rigidbody2D m_Rigidbody2D;
    public  PickupType type;
    PlanePartController m_Part;
    GameObject effect;
    bool effectStarted = false;

    public enum PickupType
    {
        Repair,
        Nitro,
        Shotgun,
        Rocket,
        AutoRocket,
        Laser,
        Slower
    }

    /// <summary>
    /// Code 0 is the claim message, and its data is the owner id of the plane that touched the
    /// pickup; other codes are ignored.
    /// </summary>
    public override void OnMessageRecieved(int code, string data)
    {
        if (code == 0)
        {
            Debug.Log("Pickup: " + WAPlayersController.instance.FindPlayer(data) + ":" + data + ", " + type);

            PlaneController plane = GameControllerChooser.instance.gameController.GetPlaneOf(data);

            if (plane != null)
            {
                // Feedback and experience go only to the local human player, while the body
                // changes below run on every receiver so all copies agree.
                if (plane.planeInput.isMine && !plane.isBot)
                {
                    ScreenText.Show(Localizator.s("pickup_" + type.ToString()), Color.white, GameControllerChooser.instance.gameController.playerPlane.transform.position + Vector3.up);

                    PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_PICKUP_GOT);
                    MessageBus.Send(MessageBus.Params.pickup, type.ToString());
                    SoundManager.Play("pickup");
                }

                // The effect is guarded, so a client that already played it on trigger does not
                // spawn a second one.
                StartEffect();

                m_Part = plane.body;

                switch (type)
                {
                    case PickupType.Repair:
                        // value is the repair amount, 10.0 unless set per instance.
                        m_Part.Repair(value);
                        break;
                    case PickupType.Shotgun:
                        m_Part.SetWeapon(Constants.WeaponType.ShotGun);
                        break;
                    case PickupType.Rocket:
                        m_Part.SetWeapon(Constants.WeaponType.RocketGun);
                        break;
                    case PickupType.AutoRocket:
                        m_Part.SetWeapon(Constants.WeaponType.AutoRocketGun);
                        break;
                    case PickupType.Laser:
                        m_Part.SetWeapon(Constants.WeaponType.LaserGun);
                        break;
                    case PickupType.Nitro:
                        m_Part.SetWeapon(Constants.WeaponType.Nitro);
                        break;
                    case PickupType.Slower:
                        m_Part.SetWeapon(Constants.WeaponType.Slower);
                        break;
                }
            }
            // The pickup is destroyed even when no plane matches the id, so every claim removes
            // it.
            Destroy(gameObject);
        }
    }

    public override void OnObjectCreate(JSONObject json)
    {
        if (json != null)
        {
            // Reads numeric x and y fields; z is forced to 0.
            var x = json.GetField("x").f;
            var y = json.GetField("y").f;
            transform.position = new Vector3(x, y, 0);
        }
    }

    protected override void OnSync(JSONObject json)
    {
        if (json != null)
        {
            var x = json.GetField("x").f;
            var y = json.GetField("y").f;
            transform.position = new Vector3(x, y, 0);
        }
    }

    /// <summary>
    /// Sends only the 2D position, in the same x/y shape that OnSync and OnObjectCreate read.
    /// </summary>
    protected override JSONObject GetSyncData()
    {
        JSONObject json = new JSONObject();

        json.AddField("x", transform.position.x);
        json.AddField("y", transform.position.y);

        return json;
    }

    // Use this for initialization
    void Awake()
    {
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void OnTriggerEnter2D(Collider2D collider) 
	{
        m_Part = collider.GetComponent<PlanePartController> ();

		if ((m_Part != null) && !m_Part.IsDead ()) {
			// Only the authority sends the claim, so one touch yields one RPC; other clients just
			// hide the pickup and wait for the message.
			if (GameControllerChooser.instance.isOfflineMode || WANetworkManager.instance.isMasterClient)
            {
                SendRPC (0, m_Part.GetPlane ().planeInput.owner);
            }

            // Deactivating stops further triggers and FixedUpdate movement until the claim message
            // destroys the object.
            gameObject.SetActive(false);

            StartEffect();
		}
	}

    void StartEffect()
    {
        if (!effectStarted)
        {
            effectStarted = true;
            effect = GameObject.Instantiate(Resources.Load<GameObject>("PickUpEffect"));
            effect.transform.position = transform.position;
            effect.GetComponent<ParticleSystem>().Play();
            // The effect object is removed after 2 seconds.
            Destroy(effect, 2);
        }
    }
	public float value = 10.0f;

    /// <summary>
    /// Re-fetches the Rigidbody2D in case Spawn runs before Awake, and clears any part remembered
    /// from an earlier touch.
    /// </summary>
    public void Spawn(Vector2 position)
    {
        if (m_Rigidbody2D == null)
        {
            m_Rigidbody2D = GetComponent<Rigidbody2D>();
        }

        m_Part = null;

        transform.position = position;
    }

	void FixedUpdate()
    {
        // Movement is frozen while paused, before the network is ready, or online outside the
        // playing state.
        if (PauseScreenController.isPaused)
        {
            return;
        }
        
        if (!WANetworkManager.instance.isReadyToPlay)
        {
            return;
        }
        
        if (!GameControllerChooser.instance.isOfflineMode && NetworkGameController.instance.state != NetworkGameController.GameStates.playing)
        {
            return;
        }

        // Moves down 0.01 units per physics step; at 50 steps per second that is 0.5 units per
        // second.
        m_Rigidbody2D.MovePosition(m_Rigidbody2D.position + new Vector2(0, -0.01f));

        // A pickup that falls below y = -10 is destroyed without any claim or effect.
        if (m_Rigidbody2D.position.y < -10)
        {
            Destroy(gameObject);
        }
    }
}
