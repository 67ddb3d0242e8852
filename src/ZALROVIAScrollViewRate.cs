/*
 * Translates a ScrollRect's normalized position into a progress value running from 0 at the start
 * to 1 at the end of the scroll axis, and back. The axis follows the constraint of
 * ZALROVIAScrollViewPosCalc: FixedRowCount scrolls horizontally and uses
 * horizontalNormalizedPosition as is, while any other constraint uses verticalNormalizedPosition
 * inverted, since there 1 means top.
 */
using UnityEngine.UI;

public class ZALROVIAScrollViewRate
{
    UnityEngine.UI.ScrollRect m_scrollRect;
    ZALROVIAScrollViewPosCalc m_posCalc;
    public ZALROVIAScrollViewRate(ScrollRect scrollRect, ZALROVIAScrollViewPosCalc posCalc)
    {
        m_scrollRect = scrollRect;
        m_posCalc = posCalc;
    }
    //horizontalNormalizedPosition 0 = left, 1 = right.
    //verticalNormalizedPosition 0 = bottom, 1 = top.
    public float GetCurRate()
    {
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return m_scrollRect.horizontalNormalizedPosition;
        }
        else
        {
            return 1 - m_scrollRect.verticalNormalizedPosition;
        }
    }
    //0表示起点，1表示终点
    public float GetBeginRate()
    {
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
    //0表示起点，1表示终点
    public float GetEndRate()
    {
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// The mapping is its own inverse: for vertical scrolling a progress of 0.25 maps to a
    /// normalized position of 0.75, and 0.75 maps back to 0.25.
    /// </summary>
    public float TransRate(float rate)
    {
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return rate;
        }
        else
        {
            return 1 - rate;
        }
    }
}
