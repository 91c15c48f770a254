using System.Collections.Generic;
using UnityEngine;

namespace TwentyTwentyFive
{
    // Container class that manages the grid and mesh rendering for MetaBalls
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class Container : MonoBehaviour
    {
        // Exposed serializable fields for grid scale
        [SerializeField] Vector3Int gridScale; // Scale of the grid (x, y, z)
        /// <summary>
        /// Not read in this file; it is public so the grid can read it through the container
        /// reference.
        /// </summary>
        public float resolution; // Resolution of the grid
        public float threshold; // Threshold value to generate the mesh
        public ComputeShader computeShader; // Compute shader for metaball calculations

        // Flag to determine if normals should be calculated for the mesh
        public bool calculateNormals = false;

        // Private fields for internal references
        private CubeGrid _grid; // Grid object that stores the metaball data
        private Mesh _mesh; // Mesh object that will be updated and rendered

        /// <summary>
        /// Must be assigned; a null list skips the rebuild and the previous mesh stays visible.
        /// </summary>
        public List<MetaBall> balls; // List of all metaballs in the scene

        // Unity Awake method called when the object is initialized
        public void Awake()
        {
            // Get the mesh component and store it for later use
            _mesh = GetComponent<MeshFilter>().mesh;
        }

        // Unity Start method called once before the first frame
        public void Start()
        {
            // Initialize the grid with the specified scale
            _grid = new CubeGrid(this, computeShader, gridScale.x, gridScale.y, gridScale.z);
        }

        // Update method called once per frame
        public void Update()
        {
            // Recalculate and update the mesh every frame
            CalculateAndDrawMesh();
        }

        // Method to calculate and draw the mesh based on the current metaballs
        public void CalculateAndDrawMesh()
        {
            // Start builds _grid, so this must not run before Start, or _grid is still null.
            if (balls == null)
                return;

            // Evaluate the grid with the current list of metaballs
            _grid.EvaluateAll(balls.ToArray());

            // Clear the mesh to reset it
            _mesh.Clear();

            // Create an array of vertices and copy only the high water mark (for optimization)
            Vector3[] vertices = new Vector3[_grid.HighWaterMark];
            // Vertices may be larger than the count written this frame; only the first
            // HighWaterMark entries belong to the current surface, so the rest are dropped.
            System.Array.Copy(_grid.Vertices, vertices, _grid.HighWaterMark); // Copy high water mark

            // Update the mesh with the new vertices and triangles
            _mesh.vertices = vertices;
            // Vertices are assigned after Clear and before triangles, because Unity rejects
            // triangle indices that point past the current vertex count.
            _mesh.triangles = _grid.GetTriangles(); // Get the triangles from the grid

            // If normals need to be calculated, recalculate them
            if (calculateNormals)
            {
                // Off by default, so the mesh then has no normals and the default lighting looks
                // flat.
                _mesh.RecalculateNormals();
            }
        }

        // Unity method to clean up resources when the object is destroyed
        public void OnDestroy()
        {
            // Destroy the grid to free memory resources used by the GPU buffers
            _grid.Destroy();
        }
    }
}
