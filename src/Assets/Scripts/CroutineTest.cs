/*
 * Tries out animator bool parameters and coroutine ordering on one tile. Start sets three cloud
 * bools and starts Coroutine1. After 10 seconds Coroutine1 disables the animator, logs each bool
 * before and after clearing it, and then waits for Coroutine2 to set matchScale2. Coroutine3
 * chains TestCoroutineOrder and Coroutine4, but nothing shown starts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CroutineTest : MonoBehaviour
{

    public Transform dummyTile;
    Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = dummyTile.GetComponent<Animator>();
        anim.SetBool("cloudScaleUp", true);
        anim.SetBool("cloudStatic", true);
        anim.SetBool("cloudBurst", true);
        StartCoroutine(Coroutine1(dummyTile));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Logs i for all 100 pairs, with each value repeated ten times; only the first pair first
    /// waits on Coroutine2, so every log comes after that 5-second wait.
    /// </summary>
    private IEnumerator TestCoroutineOrder()
    {
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (i == 0 && j == 0)
                {
                    yield return StartCoroutine(Coroutine2());
                }
                Debug.Log(i);

            }
        }
    }

    IEnumerator Coroutine1(Transform tile)
    {
        yield return new WaitForSeconds(10f);
        // This local shadows the field; when started from Start, both point to the same Animator
        // on dummyTile.
        Animator anim = tile.GetComponent<Animator>();
        anim.enabled = false;
        for (int i = 0; i < anim.parameters.Length; i++)
            if (anim.parameters[i].type == AnimatorControllerParameterType.Bool)
            {
                Debug.Log(anim.parameters[i].name + " , " + anim.GetBool(anim.parameters[i].name));
                anim.SetBool(anim.parameters[i].name, false);
                Debug.Log(anim.parameters[i].name + " , " + anim.GetBool(anim.parameters[i].name));

            }
        yield return StartCoroutine(Coroutine2());
    }

    IEnumerator Coroutine2()
    {
        yield return new WaitForSeconds(5f);
        anim.SetBool("matchScale2",true);
    }
    IEnumerator Coroutine3()
    {
        yield return StartCoroutine(TestCoroutineOrder());
        yield return StartCoroutine(Coroutine4());
       
    }

    IEnumerator Coroutine4()
    {
        yield return new WaitForSeconds(5f);
        Debug.Log("Coroutine4");
    }
}
