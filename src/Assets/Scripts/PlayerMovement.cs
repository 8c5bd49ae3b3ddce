/*
 * Owner-side character movement. Input becomes a direction relative to the body at a set speed,
 * and a manual vertical velocity handles gravity and jumping. Each client also tints the player a
 * random colour locally.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
public class PlayerMovement : NetworkBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float jumpPower;
    private float yVelocity = 0;
    CharacterController controller;

    // Start is called before the first frame update

    void Start()
    {
        gameObject.GetComponent<Renderer>().material.SetColor("_Color",new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)));
        if (!IsOwner) return;
        controller = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!IsOwner) return;
        float xInput = Input.GetAxis("Horizontal");
        float zInput = Input.GetAxis("Vertical");

        // Players relative direction 
        Vector3 dir =  transform.forward *zInput + 
                        transform.right *xInput;
        // Clamping before normalizing caps diagonal input at full speed: both axes at 1 give a
        // magnitude of about 1.41, which is clamped to 1.
        float magnitude = Mathf.Clamp01(dir.magnitude) * speed;
        dir.Normalize();

        yVelocity += -18.81f*Time.deltaTime;
        if (controller.isGrounded) 
        {
            // A small downward velocity while grounded keeps the controller pressed to the floor.
            yVelocity = -.5f;
            if (Input.GetKey(KeyCode.Space))
            {
                yVelocity = jumpPower;
            }
        } 

        Vector3 velocity = dir * magnitude;
        velocity.y = yVelocity;
        controller.Move(velocity * Time.deltaTime );

    }   
}
