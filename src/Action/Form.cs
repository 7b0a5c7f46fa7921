using UnityEngine;

// Marks a node as a form: a click handle below it sends the values of the form's FormParam fields along.
public class Form : MonoBehaviour
{
}
