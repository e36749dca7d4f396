/*
 * Toggles one health chunk between a full and an empty look by switching which of two mesh
 * renderers is drawn, and measures the chunk's width once on wake.
 */
using UnityEngine;

public class HealthChunk : MonoBehaviour {
    public MeshFilter healthChunkMesh;
    public MeshFilter backgroundMesh;
    public MeshFilter emptyHealthChunkMesh;

    private float chunkWidth;
    private Vector3[] healthChunkVertices;

    public float ChunkWidth { get { return chunkWidth; } }

    public void Awake() {
    	if(healthChunkMesh != null) {
	        healthChunkVertices = healthChunkMesh.sharedMesh.vertices;
	        // Width is the x of vertex 2 minus the x of vertex 3 of the full mesh; it stays 0 when
	        // no full mesh is assigned.
	        chunkWidth = healthChunkVertices[2].x - healthChunkVertices[3].x;
    	}
    }

    public void Start() {
    }

    public void SetChunkToFull() {
        setChunkEnabled(true);
    }

    public void SetChunkToEmpty() {
        setChunkEnabled(false);
    }

    private void setChunkEnabled(bool shouldBeEnabled) {
        healthChunkMesh.GetComponent<Renderer>().enabled = shouldBeEnabled;
        emptyHealthChunkMesh.GetComponent<Renderer>().enabled = !shouldBeEnabled;
    }
}
