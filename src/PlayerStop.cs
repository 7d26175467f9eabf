/*
 * Stops the main player by setting its speed to zero on any 2D collision.
 */
using UnityEngine;

public class PlayerStop : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D other)
    {
        GunBloodGameData.Instance.MainPlayerNew.speed = 0f;
       
    }
}
