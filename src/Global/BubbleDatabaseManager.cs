/*
 * Declares an empty MonoBehaviour that holds no state and defines no behaviour.
 */
using Fabric;
using UnityEngine;

public class BubbleDatabaseManager : MonoBehaviour
{

}
