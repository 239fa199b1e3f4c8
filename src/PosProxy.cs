using UnityEngine;

/*
 * proto for offset producer
 */
public class PosProxy : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
