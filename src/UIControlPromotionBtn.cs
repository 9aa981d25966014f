/*
 * Drives the shop promotion button from three current activity items held by ShopDataManager.
 * InitPromotionInfo shows the button when any of them exists, labels it with the rate of largest
 * magnitude across all their rate lists, and starts a countdown to the earliest ending time.
 * Update then ticks that countdown each frame and hides it at zero, while OnApplicationFocus
 * resyncs the remaining seconds from the clock. InitPromotionInfo must run first, since it is what
 * sets _isCooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIControlPromotionBtn : MonoBehaviour {
    [SerializeField]
    private GameObject _goCD;
    [SerializeField]
    private Text _txtCD;
    [SerializeField]
    private GameObject _goMore;
    [SerializeField]
    private Text _txtMore;
    [SerializeField]
    private GameObject _goOff;
    [SerializeField]
    private Text _txtOff;

    /// <summary>
    /// Seconds left until the earliest activity ends; reduced by frame time while _isCooldown is
    /// set.
    /// </summary>
    private double _remainingSeconds;
    private bool _isCooldown = false;


    void Update()
    {
        if (_isCooldown)
        {
            _remainingSeconds -= Time.deltaTime;
            // Convert.ToInt32 rounds to the nearest whole second, ties to even, so 59.6 seconds
            // displays as 60.
            string LOC_cdText = TimeManager.instance.CooldownNumFormatToTime(System.Convert.ToInt32(_remainingSeconds));
            _txtCD.text = LOC_cdText;
            if (_remainingSeconds <= 0)
            {
                _isCooldown = false;
                OnCooldownComplete();
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Recomputes from UTC now so time spent unfocused is counted; it does not restart a
        // countdown that has already finished.
        if (focus)
            _remainingSeconds = GetLowestRemainingSeconds();
    }

    public void InitPromotionInfo()
    {
        if (MonoSingleton<ShopDataManager>.instance._currentBoxActivityItem == null && MonoSingleton<ShopDataManager>.instance._currentGemActivityItem == null &&
            MonoSingleton<ShopDataManager>.instance._currentGoldActivityItem == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        // highestRate keeps its sign but is compared by magnitude, and the strict > keeps the
        // earlier item on ties. Example: box {0.2} and gem {-0.5} give -0.5, so the discount label
        // shows 50%.
        float highestRate = 0;
        float rate = 0;

        if (MonoSingleton<ShopDataManager>.instance._currentBoxActivityItem != null)
        {
            rate = GetHighestRate(MonoSingleton<ShopDataManager>.instance._currentBoxActivityItem.rateList);
            if (Mathf.Abs(rate) > Mathf.Abs(highestRate))
            {
                highestRate = rate;              
            }
        }

        if (MonoSingleton<ShopDataManager>.instance._currentGemActivityItem != null)
        {
            rate = GetHighestRate(MonoSingleton<ShopDataManager>.instance._currentGemActivityItem.rateList);
            if (Mathf.Abs(rate) > Mathf.Abs(highestRate))
            {
                highestRate = rate;
            }
        }

        if (MonoSingleton<ShopDataManager>.instance._currentGoldActivityItem != null)
        {
            rate = GetHighestRate(MonoSingleton<ShopDataManager>.instance._currentGoldActivityItem.rateList);
            if (Mathf.Abs(rate) > Mathf.Abs(highestRate))
            {
                highestRate = rate;
            }
        }

        // A zero rate, including the case of no items at all, falls into the discount branch and
        // shows 0%.
        if (highestRate > 0)
        {
            _goMore.SetActive(true);
            _goOff.SetActive(false);
            string maxMoreText = LocalizationManager.Get("LOC_PROMOTION_MAXMORE");
            string maxMoreNum = Mathf.Abs(highestRate) * 100 + "%";
            _txtMore.text = string.Format(maxMoreText, maxMoreNum);
        }
        else
        {
            _goMore.SetActive(false);
            _goOff.SetActive(true);
            string maxOffText = LocalizationManager.Get("LOC_PROMOTION_MAXDISCOUNT");
            string maxOffNum = Mathf.Abs(highestRate) * 100 + "%";
            _txtOff.text = string.Format(maxOffText, maxOffNum);
        }


        // The countdown only starts for a positive result; otherwise its object stays hidden.
        _remainingSeconds = GetLowestRemainingSeconds();
        if (_remainingSeconds > 0)
        {
            _goCD.SetActive(true);
            _isCooldown = true;
        }
        else
        {
            _goCD.SetActive(false);
        }

    }

    /// <summary>
    /// Returns the entry with the largest absolute value, sign kept, or 0 for an empty list; for
    /// example {0.1, -0.3, 0.2} gives -0.3.
    /// </summary>
    private float GetHighestRate(List<float> rateList)
    {
        float rate = 0;
        for (int i = 0; i < rateList.Count; i++)
        {
            if (Mathf.Abs(rateList[i]) > Mathf.Abs(rate))
            {
                rate = rateList[i];
            }
        }
        return rate;
    }

    /// <summary>
    /// Each existing item's ending time is parsed and subtracted from UTC now in whole seconds. A
    /// value of 0 serves as "not set yet", so the first item found seeds the minimum and later
    /// items keep the smaller value. Example: box 300 and gold 120 give 120; no items give 0.
    /// </summary>
    private double GetLowestRemainingSeconds()
    {
        double lowestTime = 0; 
        double tempTime = 0;
        if(MonoSingleton<ShopDataManager>.instance._currentBoxActivityItem!=null)
        {
            System.DateTime dateEnd = System.Convert.ToDateTime(MonoSingleton<ShopDataManager>.instance._currentBoxActivityItem.endingTime);
            tempTime = System.Convert.ToInt32((dateEnd - System.DateTime.Now.ToUniversalTime()).TotalSeconds);

            lowestTime = tempTime;
        }

        if (MonoSingleton<ShopDataManager>.instance._currentGemActivityItem != null)
        {
            System.DateTime dateEnd = System.Convert.ToDateTime(MonoSingleton<ShopDataManager>.instance._currentGemActivityItem.endingTime);
            tempTime = System.Convert.ToInt32((dateEnd - System.DateTime.Now.ToUniversalTime()).TotalSeconds);

            if (lowestTime == 0)
            {
                lowestTime = tempTime;
            }
            else
            {
                lowestTime = lowestTime > tempTime ? tempTime : lowestTime;
            }
        }

        if (MonoSingleton<ShopDataManager>.instance._currentGoldActivityItem != null)
        {
            System.DateTime dateEnd = System.Convert.ToDateTime(MonoSingleton<ShopDataManager>.instance._currentGoldActivityItem.endingTime);
            tempTime = System.Convert.ToInt32((dateEnd - System.DateTime.Now.ToUniversalTime()).TotalSeconds);

            if (lowestTime == 0)
            {
                lowestTime = tempTime;
            }
            else
            {
                lowestTime = lowestTime > tempTime ? tempTime : lowestTime;
            }
        }

        return lowestTime;
    }

    /// <summary>
    /// Only hides the countdown; the rate labels stay as they were set.
    /// </summary>
    private void OnCooldownComplete()
    {
        _goCD.SetActive(false);
    }
}
