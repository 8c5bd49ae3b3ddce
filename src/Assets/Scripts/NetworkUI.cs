/*
 * Start menu: both buttons copy the typed address into the Unity transport, start networking as
 * client or host, and then remove the menu.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode.Transports.UTP;
using TMPro;

public class NetworkUI : MonoBehaviour
{
    [SerializeField] private Button clientButton;
    [SerializeField] private Button hostButton;
    [SerializeField] private TextMeshProUGUI addressInput;


    private void Awake()
    {
        clientButton.onClick.AddListener(() =>{
            // Zero-width spaces are stripped from both ends of the text before it is used as the
            // address.
            NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = addressInput.text.Trim('\u200B');
            NetworkManager.Singleton.StartClient();
            SelfDestruct();
        });
        hostButton.onClick.AddListener(() =>{
            NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = addressInput.text.Trim('\u200B');
            NetworkManager.Singleton.StartHost();
            SelfDestruct();
        });
    }

    void SelfDestruct()
    {
        Destroy(clientButton.gameObject);
        Destroy(hostButton.gameObject);
        // Destroying the address field's grandparent removes the whole input panel around it.
        Destroy(addressInput.transform.parent.parent.gameObject);
    }
}
