/*
 * Checks a Miro token from the Token input by making one small request through MiroClient.Get, and
 * reports the result as text on the Status output. If no request error occurs, the status is
 * "Connected". Any exception is turned into a Grasshopper error message and an "Error: …" status.
 * A blank or missing token stops the solve before any request, so neither output is set.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using MiroConnect.Utilities;

namespace MiroConnect.Auth
{
    /// <summary>
    /// Validates that a Miro token is present and can reach the Miro API.
    /// </summary>
    public class MiroAuthComponent : GH_Component
    {
        public MiroAuthComponent()
            : base("Miro Auth", "MiroAuth", "Validates a Miro personal access token and confirms API connectivity.",
                "MiroConnect", "Auth") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro personal access token or OAuth bearer token.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status",   "S",   "Connection status: 'Connected' or an error message.", GH_ParamAccess.item);
            pManager.AddTextParameter("Base URL", "URL", "Miro API base URL in use.",                            GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token = null;
            // GetData returning false and a whitespace-only string are both treated as no token,
            // and the early return also leaves Base URL unset.
            if (!DA.GetData(0, ref token) || string.IsNullOrWhiteSpace(token))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No token provided.");
                return;
            }

            try
            {
                // The response body is discarded: only whether the call completes without throwing
                // matters, and limit=1 keeps the response to at most one board.
                MiroClient.Get(token, "/boards?limit=1");
                DA.SetData(0, "Connected");
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                DA.SetData(0, $"Error: {ex.Message}");
            }

            // Written after the try/catch, so Base URL is set both on success and on error, always
            // to this fixed literal.
            DA.SetData(1, "https://api.miro.com/v2");
        }

        protected override Bitmap Icon => Properties.Resources.MC_MiroAuth;
        public override Guid ComponentGuid => new Guid("7e4a5b8c-9d2f-4c1e-a3b7-f8e9d6c5b4a3");
    }
}
