using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// <see cref="GameFrameBehaviour"/> for setting <see cref="BuddyBWire"/> positions and rotation.
/// </summary>
class BuddyBWire : GameFrameBehaviour
{
    //public API

    /// <summary>
    /// Gets the total number of positions along the Wire.
    /// </summary>
    public int wireListCount => m_wireList.Length;
    /// <summary>
    /// Sets the positions of the wire based on an array of supplied <see cref="Vector3"/> values.
    /// </summary>
    /// <param name="positions">References the list of positions to convert to wire positions.</param>
    public void SetWirePositions(Vector3[] positions)
    {
        // Each segment i spans from positions[i] to positions[i+1]; positions must not be longer
        // than m_wireList.
        float thickness = m_wireWidth;

        for (int i = 0; i < positions.Length; i++)
        {
            //Get the index of the next wire for creating the Transform data when setting individual positions
            int nextWireIndex = i + 1;

            //Check if the wire is the last subwire, then just set the position
            if (i == positions.Length - 1)
            {
                // The last point has no next point, so it gets a plain marker with identity
                // rotation and unit scale.
                m_wireList[i].SetPositionAndRotation(positions[i], Quaternion.identity);
                m_wireList[i].localScale = Vector3.one;
            }
            //Get positions and check first position for correct transform
            else
            {
                Vector3 direction;
                Vector3 distance;

                if (i == 0)
                {
                    // Get direction
                    distance = positions[nextWireIndex] - positions[i];

                    direction = distance.normalized;

                    // A normalized vector has length 1 or 0, so this test fails only when two
                    // points coincide; that segment is hidden by zero scale.
                    if (direction.sqrMagnitude > 0.1f)
                    {
                        Quaternion lookRotation = Quaternion.LookRotation(direction);

                        //Set the transform components
                        transform.SetPositionAndRotation(positions[i], lookRotation);
                        transform.localScale = Vector3.one;

                        //Set the wire position based on the transform
                        m_wireList[i].SetPositionAndRotation(positions[i], lookRotation);

                        //Get the distance
                        distance = positions[nextWireIndex] - positions[i];
                        float actualDistance = distance.magnitude;

                        // Z scale equals the segment length, e.g. points 3 units apart with width
                        // 1 give scale (1, 1, 3); the model is assumed one unit long on Z.
                        m_wireList[i].localScale = new Vector3(thickness, thickness, actualDistance);
                    }
                    else
                    {
                        m_wireList[i].localScale = Vector3.zero;
                    }
                    
                    
                }
                //Set the position and rotation based on the position of the next wire if not the first wire
                else
                {
                    distance = positions[nextWireIndex] - positions[i];

                    if (distance.normalized.sqrMagnitude > 0.1f)
                    {
                        m_wireList[i].SetPositionAndRotation(positions[i], Quaternion.LookRotation((distance).normalized, Vector3.up));

                        distance = positions[nextWireIndex] - positions[i];
                        float actualDistance = distance.magnitude;

                        m_wireList[i].localScale = new Vector3(thickness, thickness, actualDistance);
                    }
                    else
                    {
                        m_wireList[i].localScale = Vector3.zero;
                    }
                    
                }
            }
        }
    }

    //private

    [SerializeField] Transform[] m_wireList;
    [SerializeField] float m_wireWidth = 1f;
}
