/*
 * Turns mouse movement into first-person look for the owning client: vertical motion pitches this
 * camera, horizontal motion turns the player body. On other clients the camera and audio listener
 * are removed, so each player only sees and hears through their own view.
 */
using UnityEngine;
using Unity.Netcode;

public class CameraBehavior : NetworkBehaviour
{
    [SerializeField] private float cameraSensitivity;
    public Transform playerBody;
    float xRotation = 0f;


    void Start()
    {
        if (!IsOwner) {
            Destroy(gameObject.GetComponent<Camera>());
            Destroy(gameObject.GetComponent<AudioListener>());
            return;
        }

        transform.parent.Find("Eye1").gameObject.SetActive(false);
        transform.parent.Find("Eye2").gameObject.SetActive(false);

        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsOwner) return;
        float mouseXInput = Input.GetAxis("Mouse X") * cameraSensitivity;
        float mouseYInput = Input.GetAxis("Mouse Y") * cameraSensitivity;

        xRotation -= mouseYInput;
        // Pitch stays between straight up and straight down, so the view cannot roll over the top.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);


        transform.localRotation = Quaternion.Euler(xRotation,0f,0f);
        playerBody.Rotate(Vector3.up * mouseXInput);
    }
}
