/*
 * Lets a vertical table item expose a height that can be read and changed.
 */
using UnityEngine;

namespace UITableView
{
    public interface IVerticalItem 
    {
        float Height { get; set; }
    }
}
