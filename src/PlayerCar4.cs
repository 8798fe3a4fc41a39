/*
 * Drives one car around a looped board of waypoint squares, one turn for each call to MovePlayer.
 * Start caches the square positions and the parking boxes. MovePlayer counts how far the game's
 * score lets the car go, frees the square it is leaving, and starts a coroutine that moves square
 * by square, skirting occupied squares through their offset points. Every square driven adds to
 * step; once step reaches the square count, the car parks in the first free box, raises
 * OnPlayerFinishLap and stops its coroutines. The Waypoint.isOcupied flags on squares and boxes
 * are shared between cars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCar4 : MonoBehaviour
{
    public string playerName;
    public Transform pathHolder;
    public Transform boxStationHolder;
    public Transform finishPos;
    /// <summary>
    /// waypointsObjects and waypoints share indexes: the object carries the occupancy flag and
    /// offset points, and the vector is its flattened position.
    /// </summary>
    private GameObject[] waypointsObjects;
    private GameObject[] boxStation;
    /// <summary>
    /// After a turn this is the square the car stands on, which FinishTurn marks occupied and the
    /// next MovePlayer frees.
    /// </summary>
    private GameObject nextWaypointObject;
    private GameObject boxToPark;

    private Vector3[] waypoints;
    private Vector3 nextTargetWaypoint;
    private IEnumerator currentMoveCoroutine;
    /// <summary>
    /// Starts at 0, the first child of pathHolder, and wraps modulo the square count.
    /// </summary>
    private int nextTargetIndex;
    private int totalConsecutivesEmptySteps = 0;
    private int totalStepsPastOccupied = 0;
    /// <summary>
    /// Counts squares driven since Start and is not reset here, so it measures progress through the
    /// lap.
    /// </summary>
    int step;
    private int totalSteps;

    private bool isFirstTurn = true;

    public event Action OnPlayerFinishLap;
    public event Action OnCallNextPlayer;
    public event Action OnPlayFireworks;
    public event Action OnFinalResults;

    /// <summary>
    /// speed is in world units per second and turnSpeed in degrees per second, both scaled by
    /// Time.deltaTime.
    /// </summary>
    float speed = 9;
    float turnSpeed = 180;

    // Start is called before the first frame update
    void Start()
    {
        // The car's light is assumed to be child index 1, as in TurnLightOn and TurnLightOff.
        TurnLightOff();

        waypointsObjects = new GameObject[pathHolder.childCount];
        waypoints = new Vector3[pathHolder.childCount];
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypointsObjects[i] = pathHolder.GetChild(i).gameObject;
            waypoints[i] = pathHolder.GetChild(i).position;
            // Using the car's own height keeps MoveTowards level, so the exact equality test in
            // GoToNextPosition can be met.
            waypoints[i] = new Vector3(waypoints[i].x, transform.position.y, waypoints[i].z);
        }
        // pathHolder needs at least two children or this index throws.
        nextWaypointObject = waypointsObjects[1];


        boxStation = new GameObject[boxStationHolder.childCount];
        for (int i = 0; i < boxStation.Length; i++)
        {
            boxStation[i] = boxStationHolder.GetChild(i).gameObject;
        }
    }


    /// <summary>
    /// Counts the squares ahead in three parts: totalSteps is the farthest free square within
    /// reach, totalConsecutivesEmptySteps is the free run before the first occupied square, and
    /// totalStepsPastOccupied is the part after that run.
    /// </summary>
    void SetFinalTurnWaypoint(int score)
    {
        totalStepsPastOccupied = 0;
        totalConsecutivesEmptySteps = 0;
        bool occupiedFound = false;

        totalSteps = 0;
        // The loop bound reads GameController._instance.score, not the score parameter. Example:
        // score 4 with square 2 occupied gives totalSteps 4 and totalConsecutivesEmptySteps 1, so
        // totalStepsPastOccupied is 3.
        for (int i = 1; i < GameController._instance.score + 1; i++)
        {
            // The modulo wraps past the end of the loop: with 10 squares, index 8 and i 3 check
            // square 1.
            if (waypointsObjects[(nextTargetIndex + i) % waypoints.Length].GetComponent<Waypoint>().isOcupied == false)
            {
                totalSteps = i;
                if (occupiedFound == false)
                {
                    totalConsecutivesEmptySteps = i;
                }
            }
            else
            {
                occupiedFound = true;
            }
        }

        // A positive totalStepsPastOccupied means an occupied square lies on the path, so the car has
        // to drive around it with the offset positions.
        totalStepsPastOccupied = totalSteps - totalConsecutivesEmptySteps;
    }

    public void MovePlayer(int score)
    {
        TurnLightOn();
        SetFinalTurnWaypoint(score);

        // At index 0, where a car starts before marking any square, nothing is freed; with
        // totalSteps 0 the car stays put and keeps its square occupied.
        if (nextTargetIndex != 0 && totalSteps > 0)
        {
            nextWaypointObject.GetComponent<Waypoint>().isOcupied = false;
        }
        // Stopping the previous turn keeps two movement coroutines from driving the same
        // transform.
        if (currentMoveCoroutine != null)
        {
            StopCoroutine(currentMoveCoroutine);
        }

        currentMoveCoroutine = PlayerTurnMovement(totalSteps);
        StartCoroutine(currentMoveCoroutine);
    }


    IEnumerator PlayerTurnMovement(int totalSteps)
    {

        if (totalSteps > 0)
        {

            // Trace for score 4 with square 2 occupied: the first loop drives 1 square, the car
            // then pulls onto square 2's first offset, the second loop runs twice, and the car
            // finishes on square 4 with step raised by 4.
            if (totalStepsPastOccupied > 0)
            {
                for (int i = 0; i < totalConsecutivesEmptySteps; i++)
                {
                    SetNextTargetWaypoint();
                    yield return StartCoroutine(GoToNextPosition(nextTargetWaypoint));
                    step += 1;
                    yield return StartCoroutine(CheckIfItTheLapHasFinished());
                    yield return 0;
                }


                // This advances the target to the first occupied square; the car drives to that
                // square's offset point rather than its centre.
                SetNextTargetWaypoint();
                SoundManager._instance.PlayAudio(SoundManager._instance.playerPowerUp, 1f);
                yield return StartCoroutine(GoToNextPosition(nextWaypointObject.GetComponent<Waypoint>().playerOffsetPos1.transform.position));
               

                // There is one fewer hop than totalStepsPastOccupied because the last square is
                // reached directly after the loop.
                for (int i = 0; i < totalStepsPastOccupied - 1; i++)
                {
                    isFirstTurn = false;
                    yield return StartCoroutine(GoToNextPosition(nextWaypointObject.GetComponent<Waypoint>().playerOffsetPos2.transform.position));
                    SetNextTargetWaypoint();
                    step += 1;
                    yield return StartCoroutine(CheckIfItTheLapHasFinished());
                    yield return 0;
                }

                // The last target is the farthest free square, so stopping on it leaves no
                // overlap.
                yield return StartCoroutine(GoToNextPosition(nextTargetWaypoint));
                step++;
                yield return StartCoroutine(CheckIfItTheLapHasFinished());
                
                // Facing the following square leaves the car pointed along the path while it
                // waits.
                yield return StartCoroutine(TurnToFace(waypoints[(nextTargetIndex + 1) % waypoints.Length]));

            }
            else
            {
                for (int i = 0; i < totalSteps; i++)
                {
                    isFirstTurn = false;
                    SetNextTargetWaypoint();
                    yield return StartCoroutine(GoToNextPosition(nextTargetWaypoint));
                    step += 1;
                    yield return StartCoroutine(CheckIfItTheLapHasFinished());
                    yield return 0;
                }
            }


            // These are reached only when the lap check did not stop the coroutines.
            FinishTurn();
            CallTheNextPlayer();
        }
        else
        {
            // No free square lies within reach, so the car stays where it is after a short pause.
            yield return new WaitForSeconds(0.5f);
            TurnLightOff();
            CallTheNextPlayer();
        }
            
        
    }


    void SetNextTargetIndex() 
    {
        nextTargetIndex = (nextTargetIndex + 1) % waypoints.Length;
    }

    void SetNextTargetWaypoint()
    {
        SetNextTargetIndex();
        nextWaypointObject = waypointsObjects[nextTargetIndex];
        nextTargetWaypoint = waypoints[nextTargetIndex];
    }


    IEnumerator GoToNextPosition(Vector3 nextPos)
    {
        yield return StartCoroutine(TurnToFace(nextPos));
        SoundManager._instance.PlayAudio(SoundManager._instance.playerMotor, 1f);

        while (true)
        {
            transform.position = Vector3.MoveTowards(transform.position, nextPos, speed * Time.deltaTime);
            // MoveTowards returns nextPos exactly once it is within one frame's distance, so the
            // equality ends the loop.
            if (transform.position == nextPos)
            {
                break;
            }
            yield return null;
        }
    }


    IEnumerator CheckIfItTheLapHasFinished()
    {
        // This is true once step is at least the square count, i.e. a full lap has been driven.
        if (step > waypoints.Length - 1)
        {
            // While the car hops past occupied squares, the next square may be held by another car.
            if (transform.position == nextTargetWaypoint)
            {
                nextWaypointObject.GetComponent<Waypoint>().isOcupied = false;
            }
            SoundManager._instance.PlayAudio(SoundManager._instance.playerDiaClip, 1f);
            yield return StartCoroutine(GoToBoxAndParkTheCar());
            // StopAllCoroutines also ends the turn coroutine waiting on this check, so no further
            // hops or FinishTurn run after parking.
            StopAllCoroutines();
        }
    }

    void CallTheNextPlayer()
    {
        if (OnCallNextPlayer != null)
        {
            OnCallNextPlayer();
        }

        // When called from PlayerTurnMovement this stops that same coroutine, ending the turn.
        if (currentMoveCoroutine != null)
        {
            StopCoroutine(currentMoveCoroutine);
        }
    }


    IEnumerator TurnToFace(Vector3 lookTarget)
    {
        Vector3 dirToLookTarget = (lookTarget - transform.position).normalized;
        // Converts the direction into a Unity yaw where 0 faces +z: direction (1,0,0) gives 90 − 0
        // = 90, and (0,0,1) gives 90 − 90 = 0.
        float targetAngle = 90 - Mathf.Atan2(dirToLookTarget.z, dirToLookTarget.x) * Mathf.Rad2Deg;

        // DeltaAngle handles wrap-around, so 359 and 1 count as 2 degrees apart.
        while (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, targetAngle)) > 0.05f)
        {
            float angle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetAngle, turnSpeed * Time.deltaTime);
            transform.eulerAngles = Vector3.up * angle;
            yield return null;
        }
    }



    void FinishTurn()
    {
        TurnLightOff();
        // Later cars' SetFinalTurnWaypoint now treats this square as blocked.
        nextWaypointObject.GetComponent<Waypoint>().isOcupied = true;
    }




    IEnumerator GoToBoxAndParkTheCar()
    {
        // Picks the first free box in child order.
        for (int i = 0; i < boxStation.Length; i++)
        {
            if (boxStation[i].GetComponent<Waypoint>().isOcupied == false)
            {
                boxToPark = boxStation[i];
                break;
            }
        }
       
        yield return StartCoroutine(GoToNextPosition(boxToPark.transform.position));
        yield return StartCoroutine(TurnToFace(boxToPark.GetComponent<Waypoint>().playerOffsetPos2.transform.position));
        boxToPark.GetComponent<Waypoint>().isOcupied = true;
        boxToPark.GetComponent<Waypoint>().SetPlayerName(playerName);
        boxToPark.GetComponent<Waypoint>().PlayFireworks();
        
        if (OnPlayerFinishLap != null)
        {
            OnPlayerFinishLap();
        }

        TurnLightOff();
        // ShowWheelButton only calls CallTheNextPlayer, so the next player is called from the
        // parking path.
        ShowWheelButton();

        yield return null;
    }


    /// <summary>
    /// Drives the squares left in the lap until step reaches the square count; the last check parks
    /// the car.
    /// </summary>
    public IEnumerator FinishLapAndPark()
    {
        while (step < waypoints.Length)
        {
            SetNextTargetWaypoint();
            yield return StartCoroutine(GoToNextPosition(nextTargetWaypoint));
            step++;
            yield return StartCoroutine(CheckIfItTheLapHasFinished());
            yield return 0;
        }
        if (OnFinalResults != null)
        {
            OnFinalResults();
        }
    }

    void TurnLightOn()
    {
        GameObject carLight = transform.GetChild(1).gameObject;
        carLight.SetActive(true);
    }


    void TurnLightOff()
    {
        GameObject carLight = transform.GetChild(1).gameObject;
        carLight.SetActive(false);
    }

    void ShowWheelButton()
    {
        CallTheNextPlayer();
    }
}
