using TMPro;
using UnityEngine;

public class RaceHUD : MonoBehaviour
{
    public TextMeshProUGUI lapText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI placeText;

    GameManager gameManager;
    LapCounter playerLapCounter;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();

        // Takes the first LapCounter marked isPlayer; while there is none, Update looks again and
        // does nothing else.
        LapCounter[] counters = FindObjectsOfType<LapCounter>();
        foreach (LapCounter c in counters)
        {
            if (c.isPlayer == true)
            {
                playerLapCounter = c;
                break;
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // A destroyed player bear is replaced, so the new one's lap counter is looked up.
        if (playerLapCounter == null) Start();
        if (playerLapCounter == null || gameManager == null)
            return;

        // ---- TIME ----
        float time = playerLapCounter.timeElapsed;
        // Example: 125.4567 seconds shows as 02:05.456.
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time % 60f);
        int milliseconds = Mathf.FloorToInt((time * 1000f) % 1000f);

        timeText.text =
            $"Time: {minutes:00}:{seconds:00}.{milliseconds:000}";

        // ---- LAP ----
        lapText.text =
            $"Lap: {playerLapCounter.lapCount}/" +
            $"{gameManager.totalLaps}";
        placeText.text = $"Place: {Ordinal(GetPlayerPlace())}";
    }

    /// <summary>
    /// Place is 1 plus each other car with more laps, or the same laps and less time; equal times
    /// do not push the player down.
    /// </summary>
    private int GetPlayerPlace()
    {
        LapCounter[] cars = FindObjectsOfType<LapCounter>();

        int place = 1;

        foreach (LapCounter car in cars)
        {
            if (car == playerLapCounter)
                continue;

            // Higher lap = better place
            if (car.lapCount > playerLapCounter.lapCount)
            {
                place++;
                continue;
            }

            // Same lap → faster time is better
            if (car.lapCount == playerLapCounter.lapCount &&
                car.timeElapsed < playerLapCounter.timeElapsed)
            {
                place++;
            }
        }

        return place;
    }

    /// <summary>
    /// Endings 11 to 13 take th whatever the last digit is: 112 gives 112th, 122 gives 122nd. Zero
    /// and negatives get no suffix.
    /// </summary>
    private string Ordinal(int number)
    {
        if (number <= 0) return number.ToString();

        int lastDigit = number % 10;
        int lastTwoDigits = number % 100;

        if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
            return number + "th";

        switch (lastDigit)
        {
            case 1: return number + "st";
            case 2: return number + "nd";
            case 3: return number + "rd";
            default: return number + "th";
        }
    }
}
