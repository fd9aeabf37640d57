/*
 * Tints a background image and a set of building images by hour of day. It blends between the
 * configured color points that bracket the current hour, wrapping past midnight when needed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DaytimeLightingChange : MonoBehaviour
{
    /// <summary>
    /// Hour is compared against the search sentinels -1 and 25, so it is expected to lie within 0
    /// to 23.
    /// </summary>
    [Serializable]
    public struct ColorPoint
    {
        public int Hour;
        public Color ColorBuilding;
        public Color ColorBackground;
    }

    public Image BackgroundImage;
    public Image[] Buildings;
    public int MockTime;
    public bool UseMockTime;
    
    public ColorPoint[] ColorPoints;

    [ContextMenu("update colors")]
    public void UpdateColors()
    {
        if (ColorPoints.Length == 0)
            return;
        
        if (ColorPoints.Length == 1)
        {
            SetColors(ColorPoints[0].ColorBackground, ColorPoints[0].ColorBuilding);
            return;
        }
        
        // Uses the device's local hour unless UseMockTime is set, in which case MockTime is used
        // instead.
        int currentTime = DateTime.Now.Hour;
        if (UseMockTime)
            currentTime = MockTime;
        
        // point1 becomes the latest point at or before now, and point2 the earliest point at or
        // after now. maxp1 and minp2 track the overall latest and earliest points for the
        // wrap-around fallback.
        ColorPoint point1 = new ColorPoint{Hour = -1};
        ColorPoint maxp1 = new ColorPoint{Hour = -1};
        ColorPoint point2 = new ColorPoint{Hour = 25};
        ColorPoint minp2 = new ColorPoint{Hour = 25};
        
        foreach (var p in ColorPoints)
        {
            if (p.Hour > point1.Hour && p.Hour <= currentTime)
                point1 = p;
            if (p.Hour > maxp1.Hour)
                maxp1 = p;
            if (p.Hour < point2.Hour && p.Hour >= currentTime)
                point2 = p;
            if (p.Hour < minp2.Hour)
                minp2 = p;
        }

        // When no point exists at or before now, the previous day's last point is used; likewise,
        // when none exists after now, the next day's first point is used.
        if (point1.Hour == -1)
            point1 = maxp1;
        if (point2.Hour == 25)
            point2 = minp2;

        InterpolateAndSetColor(point1, point2, currentTime);
    }

    private void InterpolateAndSetColor(ColorPoint point1, ColorPoint point2, int currentTime)
    {
        // An exact hour match makes both points equal, so it takes the else branch: InverseLerp(h,
        // h+24, h) gives 0, which yields that point's colors.
        if (point1.Hour < point2.Hour)
        {
            float t = Mathf.InverseLerp(point1.Hour, point2.Hour, currentTime);
            SetColors(Color.Lerp(point1.ColorBackground, point2.ColorBackground, t), Color.Lerp(point1.ColorBuilding, point2.ColorBuilding, t));
        }
        else
        {
            float t;
            
            // This branch handles spans across midnight by shifting point2 ahead 24 hours. For
            // example, with points at 20 and 6: at hour 2, InverseLerp(20, 30, 26) gives 0.6, and
            // at hour 22, InverseLerp(20, 30, 22) gives 0.2.
            if (currentTime >= point1.Hour)
                t = Mathf.InverseLerp(point1.Hour, point2.Hour+24, currentTime);
            else
                t = Mathf.InverseLerp(point1.Hour, point2.Hour+24, currentTime+24);
            
            SetColors(Color.Lerp(point1.ColorBackground, point2.ColorBackground, t), Color.Lerp(point1.ColorBuilding, point2.ColorBuilding, t));
        }
    }

    private void SetColors(Color colorBackground, Color colorBuilding)
    {
        if (BackgroundImage)
            BackgroundImage.color = colorBackground;
        
        SetBuildingsColor(colorBuilding);
    }
    
    private void SetBuildingsColor(Color c)
    {
        foreach (var build in Buildings)
            if (build)
                build.color = c;
    }
}
