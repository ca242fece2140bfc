/*
 * Models help topics. Each HelpData carries a title, a description, an order number and an array
 * of ChildHelpData pages, and HelpListData holds the top-level HelpData array. Both entry types
 * implement IComparable by OrderNumber, so arrays of them can be sorted ascending by that number.
 */
using System;
using UnityEngine;

public class ChildHelpData : IComparable<ChildHelpData> {
    private string title;
    private string tips;
    private string image;
    private int orderNumber;

    public ChildHelpData()
    {
        this.title = string.Empty;
        this.tips = string.Empty;
        this.image = string.Empty;
        this.orderNumber = 0;
    }

    public string Title
    {
        get { return title; }
        set { this.title = value; }
    }
    public string Tips
    {
        get { return tips; }
        set { this.tips = value; }
    }
    public string Image
    {
        get { return image; }
        set { this.image = value; }
    }
    public int OrderNumber
    {
        get { return orderNumber; }
        set { this.orderNumber = value; }
    }

    /// <summary>
    /// Orders ascending by orderNumber; for example, 2 compared against 5 gives a negative result.
    /// Equal numbers give 0, and a null argument gives 1, so this entry ranks after it.
    /// </summary>
    public int CompareTo(ChildHelpData compareData)
    {
        if (compareData == null)
        {
            return 1;
        }

        return this.orderNumber.CompareTo(compareData.orderNumber);
    }
}

public class HelpData : IComparable<HelpData> {
    private string title;
    private string description;
    private int orderNumber;
    private ChildHelpData[] children;

    public HelpData()
    {
        this.title = string.Empty;
        this.description = string.Empty;
        this.orderNumber = 0;
        // Children start null rather than empty, so readers must check before iterating.
        this.children = null;
    }

    public string Title
    {
        get { return title; }
        set { this.title = value; }
    }
    public string Description
    {
        get { return description; }
        set { this.description = value; }
    }
    public int OrderNumber
    {
        get { return orderNumber; }
        set { this.orderNumber = value; }
    }
    public ChildHelpData[] Children
    {
        get { return children; }
        set { this.children = value; }
    }

    public int CompareTo(HelpData compareData)
    {
        if (compareData == null)
        {
            return 1;
        }

        return this.OrderNumber.CompareTo(compareData.OrderNumber);
    }
}

public class HelpListData {

    /// <summary>
    /// A public field with no constructor, so it is null until assigned.
    /// </summary>
    public HelpData[] Helps;
}
