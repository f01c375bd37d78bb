/*
 * Fetches one board from /boards/{id} and outputs its name, its owning team's name and its
 * creation time as text. Both the token and the board ID are required. The ID is URL-escaped
 * before it goes into the path. Missing JSON fields produce null outputs instead of exceptions,
 * while a failing request or unparsable JSON produces a single error message.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;

namespace MiroConnect.HTTP.Boards
{
    /// <summary>
    /// Retrieves the details of a Miro board by its ID.
    /// </summary>
    public class GetBoardComponent : GH_Component
    {
        public GetBoardComponent()
            : base("Get Board", "GetBoard", "Retrieves details for a Miro board by its ID.",
                "MiroConnect", "Boards") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token",    "T",  "Miro bearer token.",                  GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "ID", "ID of the board to retrieve.",         GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Name",       "N",    "Board name.",                           GH_ParamAccess.item);
            pManager.AddTextParameter("Team",       "Team", "Name of the team that owns the board.", GH_ParamAccess.item);
            pManager.AddTextParameter("Created At", "Date", "Board creation date (ISO 8601).",       GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string token   = null;
            string boardId = null;

            // If either input is absent, the solve returns with no outputs and no message.
            if (!DA.GetData(0, ref token))   return;
            if (!DA.GetData(1, ref boardId)) return;

            try
            {
                // EscapeDataString keeps the ID inside one path segment; for example, "a/b="
                // becomes "a%2Fb%3D" instead of adding an extra path level.
                var json = JObject.Parse(MiroClient.Get(token, $"/boards/{Uri.EscapeDataString(boardId)}"));
                DA.SetData(0, json["name"]?.ToString());
                // A missing team object or team name gives null here rather than throwing.
                DA.SetData(1, json["team"]?["name"]?.ToString());
                // JObject.Parse reads the date as a DateTime, so it is written back as ISO 8601.
                DA.SetData(2, (json["createdAt"] as JValue)?.ToString("yyyy-MM-dd'T'HH:mm:ssK", System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // Outputs set before the failure keep their values, so Name can be present while
                // Team and Created At are empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        protected override Bitmap Icon => Properties.Resources.MC_GetBoard;
        public override Guid ComponentGuid => new Guid("5c9d4e8f-2b3a-4c7d-9e1f-b2a3c4d5e6f7");
    }
}
