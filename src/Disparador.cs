/*
 * Tags an object with a string that contact triggers compare.
 */
using UnityEngine;
using Unity.Netcode;

public class Disparador : NetworkBehaviour
{
    [Tooltip("Identificador único para este disparador")]
    public string identificador = "Disparador_1";
}
