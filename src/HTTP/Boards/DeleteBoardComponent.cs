/*
 * Deletes one Miro board when the button trigger is set. It sends a DELETE for the given board ID
 * through MiroClient and passes the raw reply text to the single output, and any failure is shown
 * as a warning.
 */
using Grasshopper.Kernel;
using MiroConnect.Utilities;
using System;

namespace MiroConnect.HTTP.Boards
{
    public class DeleteBoardComponent : ButtonComponent
    {
        public DeleteBoardComponent()
            : base("Delete Board",
                   "DeleteBoard",
                   "Deletes a Miro board by its ID.",
                   "MiroConnect",
                   "Boards") { }

        public override string ButtonLabel => "Delete";

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Token", "T", "Miro bearer token.",         GH_ParamAccess.item);
            pManager.AddTextParameter("Board ID", "ID", "ID of the board to delete.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Response", "R", "Raw JSON response from the Miro API.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Only a triggered solve issues the delete, so ordinary recomputes never remove a
            // board.
            if (!IsTriggered) return;

            string token   = null;
            string boardId = null;

            if (!DA.GetData(0, ref token))   return;
            if (!DA.GetData(1, ref boardId)) return;

            try
            {
                // EscapeDataString keeps the ID a single path segment, e.g. "a/b" becomes "a%2Fb",
                // so the request stays on /boards/{id}.
                string responseJson = MiroClient.Delete(token,
                    $"/boards/{Uri.EscapeDataString(boardId)}");

                DA.SetData(0, responseJson);
            }
            catch (Exception ex)
            {
                // On failure the Response output stays unset and only the warning text reports
                // what went wrong.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ex.Message);
            }
        }

        protected override System.Drawing.Bitmap Icon => MiroConnect.Properties.Resources.MC_DeleteBoard;
        public override Guid ComponentGuid => new Guid("f1a2b3c4-d5e6-4f7a-8b9c-0d1e2f3a4b5c");
    }
}
