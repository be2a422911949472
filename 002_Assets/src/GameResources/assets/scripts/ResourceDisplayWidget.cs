/*
 * Shows one resource type's amount, maximum and fill ratio. It polls the game's village info
 * source every frame and rewrites the labels and slider only when a value changes. In attack mode
 * the slider shows the amount relative to what was present at Start instead of relative to the
 * maximum.
 */
using UnityEngine;

public class ResourceDisplayWidget : MonoBehaviour
{
    public ResourceType resourceType;
    
    [SerializeField]
    private UILabel amountLabel;
    [SerializeField]
    private UILabel maxLabel;
    [SerializeField]
    private UISlider slider;
    [SerializeField]
    private bool showAsRate = false;
    [SerializeField]
    private bool attackMode;
    [SerializeField]
    private string maxLabelPrefix = "Max: ";

    private Game game;

    private float resourcePercent;
    private float resourceAmount;
    private float resourceMax;
    private float startResourceAmount;

    void Awake()
    {
        game = Game.instance;
    }

    void Start()
    {
        // Snapshot used as the attack-mode denominator. The display starts at zero and is filled
        // by the first Update that sees a change.
        startResourceAmount = game.villageInfoSource.GetResource(resourceType);

        if (slider)
        {
            slider.value = 0f;
        }
        if (amountLabel)
        {
            amountLabel.text = "0";
        }
    }

    void Update()
    {
        if (game == null || game.villageInfoSource == null)
        {
            return;
        }

        var currentAmount = game.villageInfoSource.GetResource(resourceType);
        var currentMax = game.villageInfoSource.GetResourceMax(resourceType);
        var signal = false;
        if (currentAmount != resourceAmount)
        {
            if (amountLabel)
            {
                amountLabel.text = (showAsRate ? currentAmount + " / " + currentMax : currentAmount.ToString("0"));
            }
            resourceAmount = currentAmount;
            signal = true;
        }
        // A zero maximum forces this branch every frame.
        if (currentMax != resourceMax || currentMax == 0)
        {
            if (maxLabel)
            {
                maxLabel.text = maxLabelPrefix + currentMax.ToString("0");
            }
            resourceMax = currentMax;
            signal = true;
        }
        if (signal)
        {
            // Zero denominators yield 0. For example, in attack mode 250 left of a starting 1000
            // gives 0.25.
            var fillAmount = currentMax > 0 ? currentAmount / currentMax : 0;
            if (attackMode)
            {
                fillAmount = startResourceAmount > 0 ? currentAmount / startResourceAmount : 0;
            }
            if (slider)
            {
                if (fillAmount != resourcePercent)
                {
                    if (slider)
                    {
                        slider.value = fillAmount;
                    }
                    resourcePercent = fillAmount;
                }
            }
        }
    }
}
