using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace MiroConnect.Utilities
{
    /// <summary>
    /// A component with a button along its bottom edge. IsTriggered is true only during the solve
    /// that a press starts, so a request goes out on a press and never on a plain recompute.
    /// </summary>
    public abstract class ButtonComponent : GH_Component
    {
        protected ButtonComponent(string name, string nickname, string description, string category,
            string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        /// <summary>
        /// The text drawn on the button.
        /// </summary>
        public abstract string ButtonLabel { get; }

        protected bool IsTriggered { get; private set; }

        public override void CreateAttributes() => m_attributes = new ButtonAttributes(this);

        private class ButtonAttributes : GH_ComponentAttributes
        {
            private const int ButtonHeight = 20;
            private readonly ButtonComponent owner;
            private RectangleF button;

            public ButtonAttributes(ButtonComponent owner) : base(owner) { this.owner = owner; }

            /// <summary>
            /// The button is a row added below the component's usual bounds.
            /// </summary>
            protected override void Layout()
            {
                base.Layout();
                var bounds = Bounds;
                bounds.Height += ButtonHeight;
                Bounds = bounds;
                button = new RectangleF(bounds.X, bounds.Bottom - ButtonHeight, bounds.Width, ButtonHeight);
            }

            protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
            {
                base.Render(canvas, graphics, channel);
                if (channel != GH_CanvasChannel.Objects) return;

                graphics.FillRectangle(Brushes.DimGray, button);
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    graphics.DrawString(owner.ButtonLabel, SystemFonts.DefaultFont, Brushes.White, button, format);
            }

            public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                if (e.Button != MouseButtons.Left || !button.Contains(e.CanvasLocation))
                    return base.RespondToMouseDown(sender, e);

                // The solve runs inside ExpireSolution, so the flag is cleared once it is done.
                owner.IsTriggered = true;
                try
                {
                    owner.ExpireSolution(true);
                }
                finally
                {
                    owner.IsTriggered = false;
                }
                return GH_ObjectResponse.Handled;
            }
        }
    }
}
