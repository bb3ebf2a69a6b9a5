using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.CMSManager.Models;

/// <summary>
/// Represents a page tag list model
/// </summary>
public record PageTagListModel : BaseNopModel
{
    public PageTagListModel()
    {
        Tags = new List<PageTagModel>();
    }

    /// <summary>
    /// Get font size interval between 75 - 150
    /// </summary>
    /// <param name="tag">Page tag model</param>
    /// <returns>Font size interval between 75 - 150</returns>
    public int GetFontSize(PageTagModel tag)
    {
        var weights = new List<double>();
        foreach (var pageTag in Tags)
            weights.Add(pageTag.PageCount);

        var standardDeviation = StdDev(weights, out var mean);
        var weight = tag.PageCount;
        return GetFontSize(weight, mean, standardDeviation);
    }

    /// <summary>
    /// Get font size interval between 75 - 150
    /// </summary>
    /// <param name="weight">Weight</param>
    /// <param name="mean">Mean</param>
    /// <param name="stdDev">Standard deviation</param>
    /// <returns>Font size interval between 75 - 150</returns>
    protected int GetFontSize(double weight, double mean, double stdDev)
    {
        var result = weight - mean;
        if (result != 0 && stdDev != 0)
            result = result / stdDev;

        if (result > 2)
            return 150;
        if (result > 1)
            return 120;
        if (result > 0.5)
            return 100;
        if (result > -0.5)
            return 90;
        if (result > -1)
            return 85;
        if (result > -2)
            return 80;

        return 75;

    }

    protected double Mean(IEnumerable<double> values)
    {
        var result = 0.0;
        var count = 0;
        foreach (var value in values)
        {
            result += value;
            count++;
        }

        return result / count;
    }

    protected double StdDev(IEnumerable<double> values, out double mean)
    {
        mean = Mean(values);
        var result = 0.0;
        var count = 0;
        foreach (var value in values)
        {
            var tmp = value - mean;
            result += (tmp * tmp);
            count++;
        }

        return Math.Sqrt(result / count);
    }

    /// <summary>
    /// Gets or sets the page tags
    /// </summary>
    public IList<PageTagModel> Tags { get; set; }
}
