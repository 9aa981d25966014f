using System.Collections.Generic;

// Picks one of its options at random, each as likely as its weight.
public class RandomSelector<T>
{
    private List<T> _options = new List<T>();
    private List<int> _weights = new List<int>();

    public void AddOption(T option, int weight)
    {
        _options.Add(option);
        _weights.Add(weight);
    }

    public void SetOptionWeight(T option, int weight)
    {
        int index = _options.IndexOf(option);
        if (index >= 0)
        {
            _weights[index] = weight;
        }
    }

    public void ClearOptions()
    {
        _options.Clear();
        _weights.Clear();
    }

    public bool HasAnyOption()
    {
        return TotalWeight() > 0;
    }

    // default(T) when no option has a weight
    public T RandomSelect()
    {
        int total = TotalWeight();
        if (total <= 0)
        {
            return default(T);
        }
        int pick = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < _options.Count; i++)
        {
            if (_weights[i] <= 0)
            {
                continue;
            }
            if (pick < _weights[i])
            {
                return _options[i];
            }
            pick -= _weights[i];
        }
        return default(T);
    }

    private int TotalWeight()
    {
        int total = 0;
        foreach (int weight in _weights)
        {
            if (weight > 0)
            {
                total += weight;
            }
        }
        return total;
    }
}
