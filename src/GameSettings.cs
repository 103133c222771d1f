/*
 * Survives scene loads through DontDestroyOnLoad and carries the speed, acceleration and turn
 * values. Each Change method copies one slider's value into its field.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettings : MonoBehaviour
{
    public float playerAcceleration = 2.5f;
    public Slider aiAccelSlider;
    public float maxPlayerSpeed = 3f;
    public Slider aiMaxSpeedSlider;
    public float playerTurnSpeed = 120f;

    public float aiAcceleration = 65f;
    public float maxAISpeed = 300;
    public Slider playerAccelSlider;
    public Slider playerMaxSpeedSlider;
    public Slider playerTurnSpeedSlider;

    public Color playerColor;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// A change reaches only cars that wake afterwards, because the controllers copy these values
    /// in Awake.
    /// </summary>
    public void ChangeAIAccel()
    {
        aiAcceleration = aiAccelSlider.value;
    }
    public void ChangeAIMaxSpeed()
    {
        maxAISpeed = aiMaxSpeedSlider.value;
    }

    public void ChangePlayerAccel()
    {
        playerAcceleration = playerAccelSlider.value;
    }
    public void ChangePlayerMaxSpeed()
    {
        maxPlayerSpeed = playerMaxSpeedSlider.value;
    }
    public void ChangePlayerTurnSpeed()
    {
        playerTurnSpeed = playerTurnSpeedSlider.value;
    }
}
