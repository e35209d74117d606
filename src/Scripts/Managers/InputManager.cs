using UnityEngine;

//the board's input: its obstacle blocks the player's input while a move is played out,
//and the range of columns whose box colliders take the touches
public class InputManager : MonoBehaviour
{
    public bool activateObstacle;
    public int minX;
    public int maxX;
}
