/*
 * Builds and scrolls an endless parallax background from four depth layers, plus decorations that
 * depend on the level: sun particles, two leaf effects, clouds on GAME_LEVEL_SAPA and passing
 * boats on GAME_LEVEL_MEKONG and GAME_LEVEL_HALONG. BGGenerateInit measures the screen in world
 * units, records the starting camera and player positions and starts the decoration coroutines.
 * GameManager then calls BGGenerateUpdate each frame. That call first adds or removes layer pieces
 * around the player, then shifts every piece by the camera's movement since the last frame scaled
 * by its depth. It then moves the effects along with the camera and finally stores the camera
 * position for the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneratorBG : MonoBehaviour {

    public static GeneratorBG bgGenerate;
    public GameObject[] availableLayerNear;
    public GameObject[] availableLayerMiddle;
    public GameObject[] availableLayerFar;
    public GameObject[] availableLayerSoFar;
    public GameObject TheSun;
    public GameObject theLeaf;
    public GameObject theLeaf2;
    public GameObject theCloud;
    public GameObject AnimBoat1;
    public GameObject AnimBoat2;

    /// <summary>
    /// Pieces currently in the scene for each depth layer; each list grows at its right end and is
    /// trimmed at its left end by its matching Add...Required method.
    /// </summary>
    List<GameObject> currentLayerNear;
    List<GameObject> currentLayerMiddle;
    List<GameObject> currentLayerFar;
    List<GameObject> currentLayerSoFar;
    /// <summary>
    /// Scratch list shared by the four Add...Required methods; each clears it before use, so their
    /// runs must not overlap.
    /// </summary>
    List<GameObject> LayerToRemove;

    ParticleSystem SunEff;
    GameObject LeafEff;
    GameObject LeafEff2;
    List<GameObject> CloudEff;
    /// <summary>
    /// CloudPar[i] is the particle system found under CloudEff[i]; both lists are filled together
    /// in AddEffectCloud and share indices.
    /// </summary>
    List<ParticleSystem> CloudPar;


    /// <summary>
    /// Divisor of the parallax factor: a piece at depth z moves -z / smoothTime times the camera's
    /// motion each frame, so 0 here would make every factor infinite.
    /// </summary>
    public float smoothTime;
    Vector3 previousCamPosition;

    Vector2 velocity;
    Vector3 previousCharPosition;

    /// <summary>
    /// Visible width in world units of the main orthographic camera, set in BGGenerateInit.
    /// </summary>
    float screenWidthInPoints;

    Vector3 parallax;

    private void Awake()
    {
        bgGenerate = this;
        currentLayerNear = new List<GameObject>();
        currentLayerMiddle = new List<GameObject>();
        currentLayerFar = new List<GameObject>();
        currentLayerSoFar = new List<GameObject>();
        LayerToRemove = new List<GameObject>();
    }

    public void BGGenerateInit()
    {
        // For example, an orthographic size of 5 gives a height of 10 units, and at a 16:9 aspect
        // a width of about 17.78 units.
        float height = 2.0f * Camera.main.orthographicSize;
        screenWidthInPoints = height * Camera.main.aspect;

        previousCamPosition = CameraController.camControl.transform.position;
        previousCharPosition = PlayerController.player.transform.position;

        SunEff = Instantiate(TheSun.GetComponent<ParticleSystem>());
        SunEff.transform.position = new Vector3(0, 0, 0);
        // The sun particles are created stopped; StartEffectSun is what plays them in bursts.
        SunEff.Stop(true);

        LeafEff = Instantiate(theLeaf);
        LeafEff2 = Instantiate(theLeaf2);
        CloudEff = new List<GameObject>();
        CloudPar = new List<ParticleSystem>();

        arrBoat1 = new List<GameObject>();
        arrBoat2 = new List<GameObject>();
        if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_SAPA)
        {
            StartCoroutine(AddEffectCloud());
        }
        else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_MEKONG)
        {
            StartCoroutine(AddEffectBoat(arrBoat1, AnimBoat1, 8.0f));
        }
        else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_HALONG)
        {
            StartCoroutine(AddEffectBoat(arrBoat2, AnimBoat2, 5.5f));
        }

        // Zero makes the first toggle check in BGGenerateUpdate fire as soon as clouds exist.
        effCloudCountTimeInvi = 0;
        
    }

    public void BGGenerateUpdate()
    {
        GenerateLayerIfRequired();
        float speedy = PlayerController.player.transform.position.y - previousCharPosition.y;
        float scaleCloud = -speedy/50f;
        if (scaleCloud >  1f)
        {
            scaleCloud = 1f;
        }
        
        foreach (GameObject layer in currentLayerNear)
        {
            // Example: with smoothTime 10, a piece at z 2 gets factor -0.2; if the camera moves 1
            // unit right, the difference is -1, so the piece moves 0.2 right and falls 0.8 behind
            // on screen. A piece at z 10 gets factor -1 and moves with the camera. The z component
            // stays put while the camera's z does not change.
            float relativeSpeed = (layer.transform.position.z * -1) / smoothTime;
            parallax = (previousCamPosition - CameraController.camControl.transform.position) * relativeSpeed;
            layer.transform.position = new Vector3(layer.transform.position.x + parallax.x, layer.transform.position.y, layer.transform.position.z + parallax.z);
        }

        foreach (GameObject layer in currentLayerMiddle)
        {
            float relativeSpeed = (layer.transform.position.z * -1) / smoothTime;
            parallax = (previousCamPosition - CameraController.camControl.transform.position) * relativeSpeed;
            layer.transform.position = new Vector3(layer.transform.position.x + parallax.x, layer.transform.position.y, layer.transform.position.z + parallax.z);
        }

        foreach (GameObject layer in currentLayerFar)
        {
            float relativeSpeed = (layer.transform.position.z * -1) / smoothTime;
            parallax = (previousCamPosition - CameraController.camControl.transform.position) * relativeSpeed;
            layer.transform.position = new Vector3(layer.transform.position.x + parallax.x, layer.transform.position.y, layer.transform.position.z + parallax.z);
        }

        foreach (GameObject layer in currentLayerSoFar)
        {
            float relativeSpeed = (layer.transform.position.z * -1) / smoothTime;
            parallax = (previousCamPosition - CameraController.camControl.transform.position) * relativeSpeed;
            layer.transform.position = new Vector3(layer.transform.position.x + parallax.x, layer.transform.position.y, layer.transform.position.z + parallax.z);
        }

        // Half the screen width in units at 100 pixels per unit, times 0.65; on a 1920 pixel
        // screen that is 9.6 * 0.65 = 6.24 units right of the camera.
        float offsetx = Screen.width / 200.0f *0.65f;
        if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_SAPA)
        {
            // Countdown in seconds until the next cloud toggle.
            effCloudCountTimeInvi += -Time.deltaTime;
            for (int i = 0; i < CloudEff.Count; i++)
            {
                // When the camera isn't scrolling, a playing cloud is stopped and a stopped one is
                // skipped for the rest of this pass; a cloud that was just stopped still goes on
                // to the timer check below.
                if (PlayerController.player.HasCameraScroll() == false)
                {
                    if (CloudPar[i].isPlaying)
                    {
                        CloudPar[i].Stop(true);
                    }
                    else
                    {
                        continue;
                    }
                }
                // When the timer runs out, the first cloud reached resets it to 5 to 9 whole
                // seconds and toggles; later clouds in the same pass see the new positive timer
                // and keep their state.
                if (effCloudCountTimeInvi <= 0)
                {
                    effCloudCountTimeInvi = Random.Range(5, 10);
                    if (CloudPar[i].isPlaying)
                    {
                        CloudPar[i].Stop(true);
                    }
                    else
                    {
                        CloudPar[i].Play(true);
                    }
                    
                }
                // Clouds with index 4 and up fade with height: the target alpha is the camera y
                // divided by 1 + 0.75 per index past 4, capped at 1 and snapped to 0 below 0.1.
                // Camera y 1.5 at index 5 gives 1.5 / 1.75 ≈ 0.86. Alpha jumps up to the target
                // but falls by only 0.01 per frame.
                if (i > 3)
                {
                    float alphalist = CameraController.camControl.transform.position.y / ((i - 4) * 0.75f + 1f);
                    if (alphalist > 1)
                    {
                        alphalist = 1f;
                    }
                    else if(alphalist < 0.1f)
                    {
                        alphalist = 0;
                    }
                    Color c = GetComponent<Renderer>().material.color;
                    if (c.a < alphalist)
                    {
                        c.a = alphalist;
                    }
                    else if (c.a > alphalist)
                    {
                        c.a = c.a - 0.01f;
                    }
                    GetComponent<Renderer>().material.SetColor("Tint Color", c);
                }
                float posz = CloudEff[i].transform.position.z;
                // Clouds keep their own height and depth and are pinned horizontally at offsetx to
                // the right of the camera.
                CloudEff[i].transform.position = new Vector3(CameraController.camControl.transform.position.x + offsetx, CloudEff[i].transform.position.y, posz);
            }
        }else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_MEKONG)
        {
        }

        LeafEff2.transform.position = new Vector3(CameraController.camControl.transform.position.x + offsetx , LeafEff2.transform.position.y, LeafEff2.transform.position.z);
        LeafEff.transform.position = new Vector3(CameraController.camControl.transform.position.x + offsetx , LeafEff.transform.position.y, LeafEff.transform.position.z);
        // The sun sits offsetx right of the camera, half the screen height in units above it (5.4
        // on a 1080 pixel screen) and 8 units deeper.
        SunEff.transform.position = CameraController.camControl.transform.position + new Vector3(offsetx, Screen.height / 200.0f , 8.0f);

        // This has to come last, because the next frame's parallax uses the camera's motion since
        // this value.
        previousCamPosition = CameraController.camControl.transform.position;

    }

    private void GenerateLayerIfRequired()
    {
        // Each layer is checked on its own, and at most one new piece per layer is added per
        // frame.
        AddLayerNearRequired();
        AddLayerMidRequired();
        AddLayerFarRequired();
        AddLayerSoFarRequired();

    }

    private void AddLayerNear(float layerEndX)
    {
        int gameLv = GameManager.gameManage.gameLevel;
        GameObject layer = Instantiate(availableLayerNear[gameLv]);

        // The new piece is placed with its x at the end found by AddLayerNearRequired, at y -2.85
        // and z 2, the nearest of the four depths.
        layer.transform.position = new Vector3(layerEndX, -2.85f, 2f);
        currentLayerNear.Add(layer);
    }

    /// <summary>
    /// Keeps near pieces covering a window from one screen width left of the player to one screen
    /// width right. Pieces ending left of the window are destroyed, and unless some piece already
    /// starts past the right edge, one new piece is added at the rightmost end found.
    /// </summary>
    private void AddLayerNearRequired()
    {
        LayerToRemove.Clear();
        bool add = true;
        float envPosX = PlayerController.player.transform.position.x;
        float farthestLeft = envPosX - screenWidthInPoints;
        float farthestRight = envPosX + screenWidthInPoints;

        // Starting from 0, an empty list puts the first piece at x 0, and ends left of 0 never
        // move the new position leftwards.
        float layerEndX = 0;
        foreach (GameObject layer in currentLayerNear)
        {

            // Width comes from the first BoxCollider2D on the piece or its children, times the
            // piece's own x scale, so each prefab needs one.
            float layerWidthInPoints = layer.GetComponentInChildren<BoxCollider2D>().size.x * layer.transform.localScale.x;
            // Near pieces are measured from 1 unit left of their position: a piece at x 10 with
            // width 20 ends at 29, so the next one is placed at 29 and overlaps it by a unit.
            float layerStartX = layer.transform.position.x -1f;
            float layerEndXX = layerStartX + layerWidthInPoints;

            // Only a piece already starting beyond the right edge stops the add; gaps inside the
            // window are not checked.
            if (layerStartX > farthestRight)
            {
                add = false;
            }

            if (layerEndXX < farthestLeft)
            {
                LayerToRemove.Add(layer);
            }

            layerEndX = Mathf.Max(layerEndX, layerEndXX);
        }

        // Removal waits until after the loop because a list cannot change while foreach walks it.
        foreach (GameObject layer in LayerToRemove)
        {
            currentLayerNear.Remove(layer);
            Destroy(layer);
        }

        if (add)
        {
            AddLayerNear(layerEndX);
        }
    }

    private void AddLayerMiddle(float layerEndX)
    {
        int gameLv = GameManager.gameManage.gameLevel;
        GameObject layer = Instantiate(availableLayerMiddle[gameLv]);

        // Middle pieces sit at y 0 and z 5, so their parallax factor is -5 / smoothTime.
        layer.transform.position = new Vector3(layerEndX, 0f, 5f);
        currentLayerMiddle.Add(layer);
    }
    /// <summary>
    /// Works like AddLayerNearRequired for the middle pieces, but measures each piece from its own
    /// x without the 1 unit shift, so pieces meet edge to edge.
    /// </summary>
    private void AddLayerMidRequired()
    {
        LayerToRemove.Clear();
        bool add = true;
        float envPosX = PlayerController.player.transform.position.x;
        float farthestLeft = envPosX - screenWidthInPoints;
        float farthestRight = envPosX + screenWidthInPoints;

        float layerEndX = 0;
        
        foreach (GameObject layer in currentLayerMiddle)
        {

            float layerWidthInPoints = layer.GetComponentInChildren<BoxCollider2D>().size.x * layer.transform.localScale.x;
            float layerStartX = layer.transform.position.x;
            float layerEndXX = layerStartX + layerWidthInPoints;

            if (layerStartX > farthestRight)
            {
                add = false;
            }

            if (layerEndXX < farthestLeft)
            {
                LayerToRemove.Add(layer);
            }

            layerEndX = Mathf.Max(layerEndX, layerEndXX);
        }
        foreach (GameObject layer in LayerToRemove)
        {
            currentLayerMiddle.Remove(layer);
            Destroy(layer);
        }

        if (add)
        {
            AddLayerMiddle(layerEndX);
        }
    }

    private void AddLayerFar(float layerEndX)
    {
        int gameLv = GameManager.gameManage.gameLevel;
        GameObject layer = Instantiate(availableLayerFar[gameLv]);

        // Far pieces sit at y -2.4 and z 8, so their parallax factor is -8 / smoothTime.
        layer.transform.position = new Vector3(layerEndX, -2.4f, 8f);
        currentLayerFar.Add(layer);
    }
    /// <summary>
    /// Works like AddLayerMidRequired, for the far pieces.
    /// </summary>
    private void AddLayerFarRequired()
    {
        LayerToRemove.Clear();
        bool add = true;
        float envPosX = PlayerController.player.transform.position.x;
        float farthestLeft = envPosX - screenWidthInPoints;
        float farthestRight = envPosX + screenWidthInPoints;

        float layerEndX = 0;

        foreach (GameObject layer in currentLayerFar)
        {

            float layerWidthInPoints = layer.GetComponentInChildren<BoxCollider2D>().size.x * layer.transform.localScale.x;
            float layerStartX = layer.transform.position.x;
            float layerEndXX = layerStartX + layerWidthInPoints;

            if (layerStartX > farthestRight)
            {
                add = false;
            }

            if (layerEndXX < farthestLeft)
            {
                LayerToRemove.Add(layer);
            }

            layerEndX = Mathf.Max(layerEndX, layerEndXX);
        }
        foreach (GameObject layer in LayerToRemove)
        {
            currentLayerFar.Remove(layer);
            Destroy(layer);
        }

        if (add)
        {
            AddLayerFar(layerEndX);
        }
    }

    private void AddLayerSoFar(float layerEndX)
    {
        int gameLv = GameManager.gameManage.gameLevel;
        GameObject layer = Instantiate(availableLayerSoFar[gameLv]);

        // The farthest pieces sit at y 0 and z 10; with smoothTime 10 their factor is -1 and they
        // stay fixed on screen.
        layer.transform.position = new Vector3(layerEndX, 0, 10.0f);
        currentLayerSoFar.Add(layer);
    }
    /// <summary>
    /// Works like AddLayerMidRequired, for the farthest pieces.
    /// </summary>
    private void AddLayerSoFarRequired()
    {
        LayerToRemove.Clear();
        bool add = true;
        float envPosX = PlayerController.player.transform.position.x;
        float farthestLeft = envPosX - screenWidthInPoints;
        float farthestRight = envPosX + screenWidthInPoints;

        float layerEndX = 0;

        foreach (GameObject layer in currentLayerSoFar)
        {

            float layerWidthInPoints = layer.GetComponentInChildren<BoxCollider2D>().size.x * layer.transform.localScale.x;
            float layerStartX = layer.transform.position.x;
            float layerEndXX = layerStartX + layerWidthInPoints;

            if (layerStartX > farthestRight)
            {
                add = false;
            }

            if (layerEndXX < farthestLeft)
            {
                LayerToRemove.Add(layer);
            }

            layerEndX = Mathf.Max(layerEndX, layerEndXX);
        }
        foreach (GameObject layer in LayerToRemove)
        {
            currentLayerSoFar.Remove(layer);
            Destroy(layer);
        }

        if (add)
        {
            AddLayerSoFar(layerEndX);
        }
    }

    public IEnumerator StartEffectSun()
    {
        // Integer Random.Range excludes its upper bound, so there are 3 to 9 bursts, each followed
        // by a wait of 15 to 24 seconds.
        int numEff = Random.Range(3, 10);
        while (numEff > 0)
        {
            float timeHold = Random.Range(15, 25);
            SunEff.Play(true);
            // Waits for the system's duration plus its longest start lifetime, so particles
            // emitted at the very end can run out before Stop.
            yield return new WaitForSeconds(SunEff.main.duration + SunEff.main.startLifetime.constantMax);
            SunEff.Stop(true);
            numEff--;
            yield return new WaitForSeconds(timeHold);
        }
        yield return null;
    }

    /// <summary>
    /// Nothing calls this.
    /// </summary>
    private void AddNewEffectCloud()
    {
        List<GameObject> layersToRemove = new List<GameObject>();
        bool add = true;
        float envPosX = PlayerController.player.transform.position.x;
        float farthestLeft = envPosX - screenWidthInPoints;
        float farthestRight = envPosX + screenWidthInPoints;

        float layerEndX = 0;
        foreach (GameObject layer in CloudEff)
        {

            float layerStartX = layer.transform.position.x + -1f;
            float layerEndXX = layerStartX;

            if (layerStartX > farthestRight)
            {
                add = false;
            }

            if (layer.transform.position.x < CameraController.camControl.transform.position.x - Screen.width)
            {
                layersToRemove.Add(layer);
            }

            layerEndX = Mathf.Max(layerEndX, layerEndXX);
        }
        foreach (GameObject layer in layersToRemove)
        {
            currentLayerNear.Remove(layer);
            Destroy(layer);
        }

        if (add)
        {
            AddLayerNear(layerEndX);
        }
    }

    private float effCloudCountTimeInvi;
    private IEnumerator AddEffectCloud()
    {
        int count = 0;
        // Creates three clouds one after another, then starts the toggle timer at 5 to 9 seconds.
        while (count < 3)
        {
            // Float Random.Range includes both ends, so the wait between clouds is 2 to 4 seconds.
            float holdtime = Random.Range(2f, 4f);

            GameObject cgo = Instantiate(theCloud);
            cgo.name = "cloudEff" + count;
            ParticleSystem ps = cgo.GetComponentInChildren<ParticleSystem>();
            if (count == 0)
            {
                // The first cloud sits at y 3.5 and z -1; the next ones go to z 3.5 and 6.5, with
                // y rising by count times 0.3 to 0.6.
                cgo.transform.position = new Vector3(0, 3.5f, -1);
            }
            else if(count > 3)
            {
                cgo.transform.position = new Vector3(0, 4.5f + (count-4), -1);
            }
            else
            {
                cgo.transform.position = new Vector3(0, 3.5f + count * Random.Range(0.3f, 0.6f), 0.5f + count * 3);
                if (Random.Range(0, 1) == 1)
                {
                    ps.GetComponentInChildren<ParticleSystem>().Stop(true);
                }
            }
            
            // Both lists get their entry together so that CloudPar and CloudEff keep matching
            // indices.
            CloudPar.Add(ps);
            CloudEff.Add(cgo);
            count++;
            yield return new WaitForSeconds(holdtime);
        }
        yield return null;
        effCloudCountTimeInvi = Random.Range(5, 10);
    }

    /// <summary>
    /// Boats created for GAME_LEVEL_MEKONG and GAME_LEVEL_HALONG; BGGenerateInit makes new lists
    /// for them on every init.
    /// </summary>
    List<GameObject> arrBoat1;
    List<GameObject> arrBoat2;

    private void UpdateEffBoat(List<GameObject> arrBoat)
    {
    }

    private IEnumerator AddEffectBoat(List<GameObject> arrBoat, GameObject boat, float posz)
    {
        // Integer Random.Range(1, 2) always gives 1, so the first boat appears after about one
        // second.
        float timehold = Random.Range(1, 2);
        bool addboat = true;
        while (addboat)
        {
            // The coroutine resumes once per frame through yield return null, so subtracting frame
            // time counts down in seconds; the loop has no exit, so boats keep coming while the
            // coroutine runs.
            timehold += -Time.deltaTime;
            if (timehold <= 0)
            {
                // The next boat follows after 10 to 19 seconds.
                timehold = Random.Range(10, 20);
                GameObject a = Instantiate(boat);
                // A time of 6 or 7 starts the boat half a screen width left of the player; 8 to 10
                // starts it 1.2 * Screen.width / 100 units to the right.
                float time = Random.Range(6, 11);

                // posy is negative, and the depth is shifted by a tenth of it: posy -1.4 gives z
                // posz - 0.14.
                float posy = -Random.Range(1.2f, 1.6f);
                float factor = PlayerController.player.GetSpeedStart() / 4f;
                if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_HALONG)
                {
                    posy = -Random.Range(0.9f, 1.5f);
                }else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_MEKONG)
                {
                    factor = factor * 1.5f;
                }
                // The boat heads to the player's home x plus half a screen width in units, 9.6 on
                // a 1920 pixel screen.
                float endx = PlayerController.player.GetHomePosX() + Screen.width * 0.5f / 100.0f;
                if (time < 8)
                {
                    a.transform.position = new Vector3(PlayerController.player.transform.position.x - Screen.width * 0.5f / 100.0f, posy, posz + posy * 0.1f);
                    // Example: home x 0 and player x 0 give endx 9.6 and a start of -9.6, so
                    // factor1 is 19.2 / 9.6 + 9.6 / 9600 ≈ 2.001. With time 6 and a start speed of
                    // 4 on GAME_LEVEL_HALONG, the tween lasts 6 * 7.5 * 2.001 ≈ 90 seconds.
                    float factor1 = Mathf.Abs(endx - a.transform.position.x) / endx + (endx / (5 * Screen.width));
                    // LeanTween moves only the local x to endx over the computed seconds; y and z
                    // stay as placed.
                    LeanTween.moveLocalX(a, endx, time * 7.5f * factor1 * factor);
                }
                else
                {
                    a.transform.position = new Vector3(PlayerController.player.transform.position.x + Screen.width * 1.2f / 100.0f, posy, posz + posy * 0.1f);
                    float factor1 = Mathf.Abs(endx - a.transform.position.x) / endx + (endx / (5 * Screen.width));
                    LeanTween.moveLocalX(a, endx, time * 7.2f * factor1 * factor);
                }
                
                arrBoat.Add(a);
            }
            yield return null;
        }
        yield return null;
    }


}
