/*
 * Shows a player's name and health above their object, storing both in network variables that only
 * the owner writes and every peer reads. Change callbacks hooked at spawn refresh the label and
 * slider, the owner sets its name once from the lobby input, and the health methods clamp values
 * before writing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Unity.Netcode;

public class PlayerUI : NetworkBehaviour
{
    [SerializeField]
    private GameObject canvas;
    [SerializeField]
    private GameObject healthBar;
    [SerializeField]
    private GameObject nameDisplay;

    NetworkVariable<Unity.Collections.FixedString32Bytes> playerName = new NetworkVariable<Unity.Collections.FixedString32Bytes>(
        "", NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    NetworkVariable<int> health = new NetworkVariable<int>(
        100, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    private const float MAX_HEALTH = 100f;

    public override void OnNetworkSpawn()
    {
        playerName.OnValueChanged += (Unity.Collections.FixedString32Bytes prevVal, Unity.Collections.FixedString32Bytes newVal) => {
            nameDisplay.GetComponent<TextMeshProUGUI>().text = playerName.Value.ToString();
        };

        health.OnValueChanged += (int prevVal, int newVal) => {
            // Health is shown as a fraction of MAX_HEALTH, so a value of 50 puts the slider at
            // 0.5.
            healthBar.GetComponent<Slider>().value = health.Value / MAX_HEALTH;
        };
    }

    void Start()
    {
        if (IsOwner) {
            // Zero-width space characters are trimmed before the blank check, so a field holding
            // only those counts as empty and falls back to the default name.
            string name = GameObject.Find("/MainCanvas/NetworkUI/NameInput/Text Area/Text").GetComponent<TextMeshProUGUI>().text.Trim('\u200B');
            if (name.Trim() == "") {
                name = "Bob";
            }
            playerName.Value = name;
            Destroy(GameObject.Find("/MainCanvas/NetworkUI/NameInput"));
        } else {
            // Non-owners copy the name already synced instead of waiting for a change callback.
            nameDisplay.GetComponent<TextMeshProUGUI>().text = playerName.Value.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsClient) {
            // Turns each player's canvas toward the local player's object so the labels face this
            // viewer.
            canvas.transform.LookAt(NetworkManager.LocalClient.PlayerObject.transform);
        }
    }

    public string getName() {
        return playerName.Value.ToString();
    }

    public int getHealth() {
        return health.Value;
    }

    public void setHealth(int newHealth) {
        health.Value = newHealth;
    }

    public void addHealth(int healthUp) {
        int newHealth = healthUp + health.Value;
        // Caps at the maximum, so 90 plus 25 gives 115, which is stored as 100.
        health.Value = newHealth > MAX_HEALTH ? 100 : newHealth;
    }

    public void damageHealth(int damage) {
        if (IsOwner) {
            int newHealth = health.Value - damage;
            // Only the owner writes health, and the result floors at zero: 10 minus 30 stores 0,
            // which then quits the application.
            health.Value = newHealth < 0 ? 0 : newHealth;
            if (health.Value == 0) {
                Application.Quit();
            }
        }
    }
}
