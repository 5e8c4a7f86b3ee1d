/*
 * Debug panel for game speed: Up and Down step a stored rate between 0.1 and 2.0, changes to the
 * rate drive Time.timeScale and a label, and a toggle switches between that rate and normal speed
 * while showing or hiding the controls. Expects children named Toggle, Up, Down and Rate.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class SlowDebug : MonoBehaviour
{
    private ReactiveProperty<float> speedRate
        = new ReactiveProperty<float>(0.2f);
    private float rateStep = 0.1f;
    private float rateMax = 2.0f;
    private float rateMin = 0.1f;

    void Start () 
    {
        Toggle debugOn = this.transform.Find( "Toggle" ).
            GetComponent<Toggle>();
        Button up = this.transform.Find( "Up" ).
            GetComponent<Button>();
        Button down = this.transform.Find( "Down" ).
            GetComponent<Button>();
        Text rate = this.transform.Find( "Rate" ).
            GetComponent<Text>();

        up.onClick.AddListener(() =>
        {
            speedRate.Value = Mathf.Min( rateMax , speedRate.Value + rateStep );
        });
        down.onClick.AddListener(() =>
        {
            // Clamped at the bottom, e.g. from 0.2 one press gives about 0.1 and further presses
            // stay there.
            speedRate.Value = Mathf.Max( rateMin , speedRate.Value - rateStep );
        });

        // Set here because Skip(1) below drops the value the property sends on subscribe, so
        // timeScale is left untouched at start.
        rate.text = "x" + speedRate;

        speedRate
            .AsObservable()
            .Skip(1)
            .DistinctUntilChanged()
            .Do(f =>
            {
                Time.timeScale = f;
            })
            .SubscribeToText(rate , f => ( "x"+f ) );

        System.Action<bool> SetActiveRate = ( bool b ) => 
        {
            up.gameObject.SetActive( b );
            down.gameObject.SetActive( b );
            rate.gameObject.SetActive( b );
        };

        SetActiveRate( debugOn.isOn );

        debugOn.onValueChanged.AddListener(( bool b ) =>
        {
            if( b )
            {
                // Reapplies the stored rate, which survives while the panel is off.
                Time.timeScale = speedRate.Value;
            }
            else
            {
                Time.timeScale = 1;
            }

            SetActiveRate( b );
        });
    }
}
