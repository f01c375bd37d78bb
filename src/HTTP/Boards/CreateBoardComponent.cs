/*
 * Creates a Miro board when the button trigger is set. It reads a token, a board name and a team
 * ID, posts them as a JSON body to the boards endpoint through MiroClient, and outputs the new
 * board's ID together with the raw response text. A failure in the request or in parsing the reply
 * becomes a warning on the component and does not escape as an exception.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using Newtonsoft.Json.Linq;
using System;

namespace MiroConnect.HTTP.Boards
{
    public class CreateBoardComponent : ButtonComponent
    {
        public CreateBoardComponent()
            : base("Create Board",
                   "CreateBoard",
                   "Creates a new Miro board.",
                   "MiroConnect",
                   "Boards") { }

        public override string ButtonLabel => "Create";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token",   "T",    "Miro bearer token.",                    GH_ParamAccess.item);
            pManager.AddTextParameter("Board Name", "Name", "Name for the new board.",           GH_ParamAccess.item);
            pManager.AddTextParameter("Team ID", "Team", "ID of the team to create the board in.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Board ID", "ID",  "ID of the newly created board.",       GH_ParamAccess.item);
            pManager.AddTextParameter("Response", "R",   "Raw JSON response from the Miro API.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without the trigger the solve ends here, so recomputes caused by upstream changes
            // send no request and leave both outputs empty.
            if (!IsTriggered) return;

            string token    = null;
            string name     = null;
            string teamId   = null;

            // Every input is required, and a missing value stops the solve before any request is
            // made.
            if (!DA.GetData(0, ref token))  return;
            if (!DA.GetData(1, ref name))   return;
            if (!DA.GetData(2, ref teamId)) return;

            try
            {
                // Building the body with JObject lets serialization escape any quotes or
                // backslashes in the name or team ID.
                var payload = new JObject
                {
                    ["name"]   = name,
                    ["teamId"] = teamId
                };

                string responseJson = MiroClient.Post(token, "/boards", payload.ToString());
                var board = JObject.Parse(responseJson);

                // If the reply has no "id" field, the Board ID output gets null and nothing is
                // thrown.
                DA.SetData(0, board["id"]?.ToString());
                DA.SetData(1, responseJson);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_CreateBoard;
        /// <summary>
        /// Grasshopper matches saved definitions to this component by this GUID, so it has to stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("e0f1a2b3-c4d5-4e6f-7a8b-9c0d1e2f3a4b");
    }
}
