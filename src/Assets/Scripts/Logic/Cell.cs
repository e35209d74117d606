using UnityEngine;

// A board cell of the bubble tea board, with its kind.
public class Cell : MonoBehaviour
{
    public CellType bubbleTeaType;
}
