namespace ManagerTool.ManagerToolGUI
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	
	/// <summary>
	/// GroupëÅ~F
	/// </summary>
    internal class TreeGroupItemSorter : IComparer 
	{
		/// <summary>
		/// ÇXgN^
		/// </summary>
        public TreeGroupItemSorter()
        {
        }
		
		/// <summary>
		/// är
		/// </summary>
		/// <param name="x">é»éƒÄÃû</param>
		/// <param name="y">æüXgEîù~</param>
		/// <returns>êLnì</returns>
        public int Compare( Object x, Object y )
        {
            // Both items must be TreeNode; any other type makes the cast throw
            // InvalidCastException.
            TreeNode clsX = (TreeNode)x;
            TreeNode clsY = (TreeNode)y;

			// A node without a parent compares equal to every other node, so only child nodes get
			// ordered, by their Text.
			if (clsX.Parent == null || clsY.Parent == null)
			{
				return 0;
			}
            return String.Compare( clsX.Text, clsY.Text );
        }
	}
}
