/*
 * Captures what is being dragged in the user tree and list views, and decides which drop effect to
 * show. One constructor takes a list item under a tree node, with or without a user profile; the
 * other takes a tree node. Both record the root node's image index as the repository type, the
 * root's text as the repository name, the dragged item's image index as its kind, and a full path.
 * The two GetDragIconType overloads then judge a list-item or tree-node target against that state
 * and return None or Move. Image indices double as role codes, which the helper checks sort into
 * an author group and a transcriptionist group.
 */
using System;
using System.Windows.Forms;
using ManagerTool.User;
using ManagerTool.Management;
using ManagerTool.Repository;

namespace ManagerTool.ManagerToolGUI
{
    class MTDragDropItem
    {
        //+ Specified TreeNode
        //  RepositoryName
        //  FullPath --- object is stored.
        //  Be valid for RepositoryR5
        //  Be valid for RepositoryODMS
        //+ UngroupedUsers are added in Repository.


        private string _strFullPath = string.Empty;
        private string _RepositoryName = string.Empty;
        private string _strNodeName = string.Empty;
        /// <summary>
        /// Cast from the root node's ImageIndex; GetDragIconType(TreeNode) compares it by numeric
        /// order against Folder.
        /// </summary>
        private MTUserForm.RepositoryImageID _emRepositoryType;
        /// <summary>
        /// Image index of the dragged item, read as a role or user-kind code by the role checks and
        /// by GetRoleName.
        /// </summary>
        private int _itemType;
        /// <summary>
        /// True only for a list item dragged with a profile whose tree node is at Level 1, a direct
        /// child of the repository root.
        /// </summary>
        private bool _bUngroupedUser;
        private bool _bDragByTreeView;

        /// <summary>
        /// Null for a tree-node drag and for a list item dragged without a profile; several drop
        /// checks branch on this.
        /// </summary>
        private MTUserProfile _clsUserProfile;

        /// <summary>
        /// Write-only. The constructors set the path through it, and GetDragIconType(TreeNode)
        /// compares the stored value with the target's FullPath.
        /// </summary>
        public string strFullPath 
        { 
            set 
            {
                _strFullPath = value; 
            }
        }

        public bool IsDragByTreeView 
        {
            get
            {
                return _bDragByTreeView;
            }
        }
        public string strRepositoryName 
        { 
            get 
            {
                return _RepositoryName; 
            }
        }

        public MTUserProfile clsUserProfile 
        {
            get
            {
                return _clsUserProfile;
            }
        }

        public string strNodeName
        {
            get
            {
                return _strNodeName;
            }
        }
        public MTDragDropItem(ListViewItem lvwItem, TreeNode treeNode, MTUserProfile userProfile)
        {
            _bDragByTreeView = false;

            TreeNode tnRepository = GetRootNode(treeNode);
            _emRepositoryType = (MTUserForm.RepositoryImageID)tnRepository.ImageIndex;
            _RepositoryName = tnRepository.Text;
            _itemType = lvwItem.ImageIndex;
            _strNodeName = lvwItem.Text;
            
            if (userProfile == null)
            {
                //+ UngroupedUser list in Repository
                strFullPath = treeNode.FullPath + "\\" + lvwItem.Text;
                return;
            }
            // With a profile, the path stays at the tree node, so it names the containing node
            // rather than the user.
            strFullPath = treeNode.FullPath;
            _clsUserProfile = userProfile;

            if (treeNode.Level == 1)
            {
                _bUngroupedUser = true;
            }
        }

        public MTDragDropItem(TreeNode treeNode)
        {
            _bDragByTreeView = true;

            TreeNode tnRepositoy = GetRootNode(treeNode);
            _emRepositoryType = (MTUserForm.RepositoryImageID)tnRepositoy.ImageIndex;
            _RepositoryName = tnRepositoy.Text;
            _itemType = treeNode.ImageIndex;
            _strNodeName = treeNode.Text;
            strFullPath = treeNode.FullPath;
        }

        /// <summary>
        /// A drop onto a list item gives None when the target shows any role-type image, or when
        /// the dragged code is one of the listed admin, standard, typist, author or
        /// transcriptionist codes; any other case gives Move. _itemType is checked against values
        /// from both the UngroupedImageID and Role enums.
        /// </summary>
        public DragDropEffects GetDragIconType(ListViewItem lvwItem)
        {
            if (lvwItem.ImageIndex == (int)MTUserForm.Role.Fixed_Role_Types ||
                lvwItem.ImageIndex == (int)MTUserForm.Role.Standard ||
                lvwItem.ImageIndex == (int)MTUserForm.Role.Authors ||
                lvwItem.ImageIndex == (int)MTUserForm.Role.Transcriptionists ||
                lvwItem.ImageIndex == (int)MTUserForm.Role.Administrators ||
                lvwItem.ImageIndex == (int)MTUserForm.Role.Typist
                )
            {
                return DragDropEffects.None;
            }
            if (_itemType == (int)MTUserForm.UngroupedImageID.Admin ||
                _itemType == (int)MTUserForm.UngroupedImageID.Standard ||
                _itemType == (int)MTUserForm.Role.Administrators ||
                _itemType == (int)MTUserForm.Role.Typist
                )
            {
                return DragDropEffects.None;
            }
            if(_itemType == (int)MTUserForm.Role.Authors
                || _itemType == (int)MTUserForm.Role.Transcriptionists)
            {
                return DragDropEffects.None;
            }
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Checks run in order, and the first one that fails returns None. They are: a drop onto
        /// the source path, a role mismatch, a source type at or above Folder with no profile or
        /// aimed at an R5 tree, a drag without a profile below Level 1 or onto R5, a profile with
        /// IsSupportVersion false aimed at R5, and an ODMS tape target. Move is returned only when
        /// every check passes.
        /// </summary>
        public DragDropEffects GetDragIconType(TreeNode treeNode)
        {
            if (_strFullPath.CompareTo(treeNode.FullPath) == 0)
            {
                return DragDropEffects.None;
            }
            if (!IsTheSameRole(treeNode.ImageIndex))
            {
                return DragDropEffects.None;
            }
            // Relies on enum numeric order: every RepositoryImageID value from Folder upward takes
            // this branch.
            if (_emRepositoryType >= MTUserForm.RepositoryImageID.Folder)
            {
                if (_clsUserProfile == null)
                {
                    return DragDropEffects.None;
                }
                if (IsR5Repository(treeNode))
                {
                    return DragDropEffects.None;
                }
            }
            if (_clsUserProfile == null)
            {
                // Level 0 is a repository root and Level 1 its direct children, so an item without
                // a profile can only land on those.
                if (treeNode.Level > 1)
                {
                    return DragDropEffects.None;
                }
                if (IsR5Repository(treeNode))
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                if(!_clsUserProfile.IsSupportVersion)
                {
                    if (IsR5Repository(treeNode))
                    {
                        return DragDropEffects.None;
                    }
                }
                if (treeNode.ImageIndex == (int)MTUserForm.RepositoryImageID.Odms_TapeON
                    || treeNode.ImageIndex == (int)MTUserForm.RepositoryImageID.Odms_TapeOFF)
                {
                    return DragDropEffects.None;
                    //+ A user can not be added in ODMS Service Repository
                }
            }

            if (_bUngroupedUser && strRepositoryName.CompareTo(treeNode.Text) == 0)
            {
                return DragDropEffects.None;
                //+ the drop object (userID) is under Ungrouped Users in the Repository and 
                //  the Source Repository and the Target Repository is sameone.
                //  And the user does not move.
            }
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Walks Parent links until one is null; a node with no parent is returned as is.
        /// </summary>
        public TreeNode GetRootNode(TreeNode treeNode)
        {
            TreeNode root = treeNode;
            for (; root.Parent != null; root = root.Parent)
            {
            }
            return root;
        }

        /// <summary>
        /// Any code outside the author group, including codes that are not roles, yields the
        /// transcriptionist string.
        /// </summary>
        public string GetRoleName()
        {
            if (IsRoleOfAuthor(_itemType))
            {
                return MTUserManagers.cAUTHORS_STR;
            }
            return MTUserManagers.cTRANSRS_STR;
        }

        public string GetLocalizedRoleName()
        {
            if (IsRoleOfAuthor(_itemType))
            {
                return MTRepositoryManager.strAUTHORS_STR;
            }
            return MTRepositoryManager.strTRANSRS_STR;
        }

        /// <summary>
        /// Index values from R5RepositoryON upward count as repository nodes and always match.
        /// Otherwise, an author-group target needs an author-group source, and any other target
        /// needs a transcriptionist-group source. For example, an Authors target with a
        /// Transcriptionists source falls through to false.
        /// </summary>
        private bool IsTheSameRole(int iType)
        {
            if (iType >= (int)MTUserForm.RepositoryImageID.R5RepositoryON)
            {
                return true;
            }
            if (IsRoleOfAuthor(iType))
            {
                if (IsRoleOfAuthor(_itemType))
                {
                    return true;
                }
            }
            else if (IsRoleOfTranscriptionists(_itemType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the target's root, so any node inside an R5 repository, ON or OFF, counts.
        /// </summary>
        private bool IsR5Repository(TreeNode treeNode)
        {
            TreeNode root = GetRootNode(treeNode);
            switch ((MTUserForm.RepositoryImageID)root.ImageIndex)
            {
                case MTUserForm.RepositoryImageID.R5RepositoryON:
                    return true;
                case MTUserForm.RepositoryImageID.R5RepositoryOFF:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Admin and Administrators count as the author group here.
        /// </summary>
        private bool IsRoleOfAuthor(int iType)
        {
            switch (iType)
            {
                case (int)MTUserForm.UngroupedImageID.Author:
                case (int)MTUserForm.UngroupedImageID.Admin:
                case (int)MTUserForm.Role.Fixed_Role_Types:
                case (int)MTUserForm.Role.Administrators:
                case (int)MTUserForm.Role.Authors:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Standard and Typist count as the transcriptionist group here.
        /// </summary>
        private bool IsRoleOfTranscriptionists( int iType)
        {
            switch (iType)
            {
                case (int)MTUserForm.UngroupedImageID.Transcriptionist:
                case (int)MTUserForm.UngroupedImageID.Standard:
                case (int)MTUserForm.Role.Transcriptionists:
                case (int)MTUserForm.Role.Typist:
                case (int)MTUserForm.Role.Standard:
                    return true;
            }
            return false;
        }

    }
}
