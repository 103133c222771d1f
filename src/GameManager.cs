/*
 * Runs the race. It holds every car controller disabled through a counted start, then enables them
 * together with the minimap and HUD. It ends the race a set delay after the first car reaches
 * totalLaps. LapCounter objects register here and report finished laps, and they use the sorted
 * checkpoint list to detect a lap. The end screen ranks the cars by laps and then by elapsed time,
 * and shows the player's place.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    TopDownCarController[] aiBears;
    TerriyController playerBear;

    public Canvas countdownCanvas;
    public Canvas gameOverCanvas;
    public TextMeshProUGUI gameOverText;
    public Canvas minimapCanvas;
    public Canvas HUDCanvas;
    public TextMeshProUGUI countdownText;

    public int lapsToWin = 3;
    public int countdownSeconds = 3;
    public AudioClip countdownSound;
    public AudioClip lastCountdown;
    public AudioClip bkgMusic;
    public List<CheckPoint> checkpoints;
    public int totalLaps = 3;
    public float endDelay = 3f;
    List<LapCounter> cars = new List<LapCounter>();

    bool raceFinished;
    AudioSource audio;

    int carIndex = 0;

    void Awake()
    {
        // Sorted in Awake so that the list is ordered by index before any LapCounter reads its
        // Count.
        checkpoints = new List<CheckPoint>(FindObjectsOfType<CheckPoint>());
        checkpoints.Sort((a, b) => a.checkPointIndex.CompareTo(b.checkPointIndex));

        gameOverCanvas.enabled = false;
        minimapCanvas.enabled = false;
        HUDCanvas.enabled = false;
    }
    void Start()
    {
        aiBears = FindObjectsByType<TopDownCarController>(FindObjectsSortMode.None);
        playerBear = FindAnyObjectByType<TerriyController>();
        audio = GetComponent<AudioSource>();
        countdownText.text = countdownSeconds.ToString();

        // Looked up in Start, after every Awake has run, so the player car that CheckPointer
        // instantiates in its Awake is found.
        playerBear.enabled = false;
        foreach (TopDownCarController c in aiBears) { c.enabled = false; }
        StartCoroutine(CountToStart());
    }
    /// <summary>
    /// With countdownSeconds 3: the text shows 3, 2, 1, 0 a second apart with a beep each, then
    /// lastCountdown plays, Go! appears a second later, and the race starts one second after that.
    /// </summary>
    IEnumerator CountToStart()
    {
        audio.clip = countdownSound;
        while (countdownSeconds > 0)
        {
            audio.clip = countdownSound;
            audio.Play();
            yield return new WaitForSeconds(1);
            countdownSeconds--;
            countdownText.text = countdownSeconds.ToString();
        }
        // A negative starting value skips both the loop and this block, leaving the cars disabled.
        if (countdownSeconds == 0)
        {
            audio.clip = lastCountdown;
            audio.Play();
            yield return new WaitForSeconds(1);
            countdownText.text = "Go!";
            yield return new WaitForSeconds(1);

            countdownCanvas.enabled = false;
            playerBear.enabled = true;
            foreach (TopDownCarController c in aiBears) { c.enabled = true; }
            minimapCanvas.enabled = true;
            HUDCanvas.enabled = true;
            audio.clip = bkgMusic;
            audio.loop = true;
            audio.Play();
        }
       
    }

    public void RegisterCar(LapCounter car)
    {
        // The counter rises on every call, repeats included, so the name gets a number such as
        // "Bear 1" before the duplicate check.
        carIndex++;
        car.carName += " " + carIndex;

        if (!cars.Contains(car))
            cars.Add(car);
    }

    public void OnCarLapComplete(LapCounter car)
    {
        if (raceFinished)
            return;

        // Only the first car to reach totalLaps ends the race; raceFinished makes later calls
        // return at once.
        if (car.lapCount >= totalLaps)
        {
            raceFinished = true;
            StartCoroutine(EndRaceAfterDelay(endDelay));
        }
    }

    IEnumerator EndRaceAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        // A car destroyed during the race stays listed beside the one made in its place, so only
        // live cars are placed.
        cars.RemoveAll(car => car == null);
        // Sort cars by placement
        cars.Sort((a, b) =>
        {
            // Higher lap = better
            if (b.lapCount != a.lapCount)
                return b.lapCount.CompareTo(a.lapCount);

            // Same lap → faster time wins
            return a.timeElapsed.CompareTo(b.timeElapsed);
        });

        gameOverCanvas.enabled = true;

        // Places are 1-based, and the text is left as it was if no listed car is the player.
        for(int i = 0; i < cars.Count; i++)
        {
            if (cars[i].isPlayer)
            {
                gameOverText.text = $"You finished in place #{i + 1}";
            }
        }
    }
}
