using UnityEngine;

public class Die : MonoBehaviour
{
    public bool isFrozen = false;

    // Local faces in value order: +y 1, +z 2, +x 3, -x 4, -z 5, -y 6
    private static Vector3[] faces = { Vector3.up, Vector3.forward, Vector3.right, Vector3.left, Vector3.back, Vector3.down };

    /// <summary>
    /// The face pointing up, 1 to 6; -1 when none is within about 25 degrees of straight up.
    /// </summary>
    public int getVal
    {
        get
        {
            int val = -1;
            float best = 0.9f;
            for (int i = 0; i < faces.Length; i++)
            {
                float dot = Vector3.Dot(transform.rotation * faces[i], Vector3.up);
                if (dot >= best)
                {
                    best = dot;
                    val = i + 1;
                }
            }
            return val;
        }
    }

    public void kickDie()
    {
        kickDie(new Vector3(0f, 30f, 0f));
    }

    // An impulse of that force and a random spin
    public void kickDie(Vector3 force)
    {
        rigidbody.AddForce(force, ForceMode.Impulse);
        rigidbody.AddTorque(new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f)), ForceMode.Impulse);
    }

    void OnCollisionEnter()
    {
        if (demo.useVibration && Time.time - demo.vibro_time >= 0.1f)
        {
            demo.vibrate();
            demo.vibro_time = Time.time;
        }
        if (demo.useSound && Time.time - demo.sound_time >= 0.1f)
        {
            audio.Play();
            demo.sound_time = Time.time;
        }
    }
}
