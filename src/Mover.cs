/*
 * Moves or rotates its own transform over time by starting coroutines that apply a change in steps
 * about 1/30 s apart, after an optional delay. move and flip split a relative offset into equal
 * steps; moveToCordinates recomputes each step toward an absolute target. Calls are not cancelled
 * or queued, so overlapping calls add their steps together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mover : MonoBehaviour
{
    public void moveObject(float x, float y, float z, float time, float aftertime = 0)
    {
        StartCoroutine(move(x, y, z, time, aftertime));
    }

    public void moveObjectToCordinates(float x, float y, float z, float time, float aftertime = 0)
    {
        StartCoroutine(moveToCordinates(x, y, z, time, aftertime));
    }

    private IEnumerator move(float x, float y, float z, float time, float aftertime)
    {
        yield return new WaitForSeconds(aftertime);
        // About 30 steps per second: a time of 0.5 gives 15 steps of x/15 each; below about 1/60 s
        // steps is 0 and the loop does nothing.
        int steps = (int)System.Math.Round(time * 30);
        float deltaX = x / steps;
        float deltaY = y / steps;
        float deltaZ = z / steps;
        for(int i = 0; i < steps ; i++)
        {
            transform.position = new Vector3(transform.position.x + deltaX, transform.position.y + deltaY, transform.position.z + deltaZ);
            yield return new WaitForSeconds(time / steps);
        }
    }

    private IEnumerator moveToCordinates(float x, float y, float z, float time, float aftertime)
    {
        yield return new WaitForSeconds(aftertime);
        int steps = (int)System.Math.Round(time * 30);
        for(int i = 0; i < steps ; i++)
        {
            // Remaining distance over remaining steps, so the last step divides by 1 and lands on
            // the target even if the object moved meanwhile: 0 to 10 in 5 steps moves 2 each time.
            float deltaX = (x - transform.position.x) / (steps - i);
            float deltaY = (y - transform.position.y) / (steps - i);
            float deltaZ = (z - transform.position.z) / (steps - i);
            transform.position = new Vector3(transform.position.x + deltaX, transform.position.y + deltaY, transform.position.z + deltaZ);
            yield return new WaitForSeconds(time / steps);
        }
    }

    public void flipObject(float x, float y, float z, float time, float aftertime = 0)
    {
        StartCoroutine(flip(x, y, z, time, aftertime));
    }

    public void flipObjectToValue(float x, float y, float z, float time, float aftertime = 0)
    {
        // Subtracts the current Euler angles in degrees, so the flip ends on the given value.
        StartCoroutine(flip(x - transform.eulerAngles.x, y - transform.eulerAngles.y, z - transform.eulerAngles.z, time, aftertime));
    }

    private IEnumerator flip(float x, float y, float z, float time, float aftertime)
    {
        yield return new WaitForSeconds(aftertime);
        int steps = (int)System.Math.Round(time * 30);
        float deltaX = x / steps;
        float deltaY = y / steps;
        float deltaZ = z / steps;
        for(int i = 0; i < steps ; i++)
        {
            // Transform.Rotate defaults to local space; through flipObjectToValue, going from 350
            // to a target of 10 turns -340 degrees, as no shorter way round is chosen.
            transform.Rotate(deltaX, deltaY, deltaZ);
            yield return new WaitForSeconds(time / steps);
        }
    }
}
