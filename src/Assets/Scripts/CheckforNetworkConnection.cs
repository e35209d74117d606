/*
 * Probes network reachability once, when the component starts: Start launches a coroutine that
 * pings the configured address, checks every tenth of a second for up to five seconds, then logs
 * whether a reply arrived and releases the ping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckforNetworkConnection : MonoBehaviour {
    bool thereIsConnection = false;
    /// <summary>
    /// Can be edited in the Inspector, and is read only when the startup coroutine creates its
    /// Ping.
    /// </summary>
    public string pingAddress = "8.8.8.8";

    // Start is called before the first frame update
    void Start() {
        StartCoroutine(CheckConnectionToMasterServer());
    }

    // Update is called once per frame
    void Update() {

    }

    IEnumerator TestConnection()
    {
        float time = 0.0f;
        float timeOut = 2.0f;

        while (true)
        {
            Ping myPing = new Ping("www.google.co.in");
            time = 0.0f;

            while ( !myPing.isDone )
            {
                time += Time.deltaTime;
                if (time > timeOut) {

                    thereIsConnection = false;
                    break;
                }

                yield return null;
            }

            if(time <= timeOut && myPing.time >= 0)
            {
                thereIsConnection = true;
            }
            myPing.DestroyPing();

            yield return null;
        }
    }

    public IEnumerator CheckConnectionToMasterServer()
    {
        //it has the code to check if theres a functioning Internet connection
        Ping myPing = new Ping(pingAddress);
        Debug.Log(myPing.ip);
       
        float startPingTime = Time.time;
        // Wait for ping or timeout
        while (!myPing.isDone && Time.time < startPingTime + 5.0f)
            yield return new WaitForSeconds(0.1f);

        // A ping still running at the five-second cutoff, or one that finished with a negative
        // time, is logged as no connection.
        if (myPing.isDone && myPing.time >= 0)
        {
            Debug.LogError("net Available");
        }
        else
        {
            Debug.LogError("no net Available");
        }
        // Runs on both outcomes, so the ping is released however the wait ended.
        myPing.DestroyPing();
    }
}
