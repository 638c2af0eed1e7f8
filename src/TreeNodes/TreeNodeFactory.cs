/*
 * Builds WinForms project trees from a project's entity model. The outgoing view is rooted at a
 * project node with configuration, VPU and bus children, and the incoming view has VPU nodes at
 * top level. Each VPU node holds a ports list whose scalar ports and vector elements carry
 * connection nodes naming the port at the other end. Icons go through two static dictionaries,
 * image key to dense index and index to image, which CreateOutTree resets when clearImagelist is
 * set and CreateImageList turns into an ImageList. Connection nodes in both views get a Name built
 * with the source side first, so counterparts can be matched across trees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using static torneTec.Veos.Components.VeosPlayer.TreeNodes.OsimGenericTreeNode;
using static torneTec.Veos.Components.VeosPlayer.TreeNodes.OsimScalarTreeNode;
using static torneTec.Veos.Components.VeosPlayer.TreeNodes.OsimConnectionTreeNode;
using torneTec.Veos.Common.Libraries.VeosObjectModel;
using torneTec.Veos.Components.SimulationControl.Entities;
using torneTec.Veos.Components.VeosPlayer.Properties;
using torneTec.Veos.Components.VeosPlayer.Gui;

namespace torneTec.Veos.Components.VeosPlayer.TreeNodes
{
    static class TreeNodeFactory
    {
        /// <summary>
        /// Maps an image key such as "Ports" or "ScalarPortIn" to its icon index, and a key keeps
        /// the index of its first registration. It is created only by ClearInternalEntityTypes, so
        /// CreateOutTree with clearImagelist set has to run before any node gets an icon.
        /// </summary>
        static Dictionary < string, int > internalEntityTypes;
        /// <summary>
        /// Maps index to image and is filled alongside internalEntityTypes with keys 0, 1, 2 and so
        /// on in that order, with entries never removed, only replaced wholesale.
        /// </summary>
        static Dictionary < int, Image > internalImageList;

        /// <summary>
        /// With a null name the node is left untouched. A new name takes the next index, the
        /// current count: with "Project" and "Configuration" registered, "Bus" gets 2. A known name
        /// reuses its index, and the image passed in is ignored.
        /// </summary>
        private static void AddImageInformationTo(TreeNode node, Image image, string name = null)
        {
            int imageIndex = 0;

            if(name != null)
            {
                KeyValuePair < string, int > kvp = internalEntityTypes.FirstOrDefault(x => x.Key == name);

                // FirstOrDefault yields a default pair with a null Key when no entry matches,
                // which marks the name as new.
                if(kvp.Key == null)
                {
                    imageIndex = internalEntityTypes.Count;
                    internalEntityTypes.Add(name, imageIndex);
                    internalImageList.Add(imageIndex, image);
                }
                else
                {
                    imageIndex = kvp.Value;
                }

                node.ImageIndex = imageIndex;
                node.SelectedImageIndex = imageIndex;
            }
        }
        private static void ClearInternalImageList()
        {
            internalImageList = new Dictionary < int, Image >();
        }
        private static void ClearInternalEntityTypes()
        {
            internalEntityTypes = new Dictionary < string, int >();
        }
        /// <summary>
        /// Returns a new bitmap of the same size in which red, green and blue each become 0.3 R +
        /// 0.59 G + 0.11 B and alpha is scaled by 0.7. For an opaque pure red pixel that gives
        /// about (77, 77, 77) at alpha 178.
        /// </summary>
        private static Image CreateGrayscaleImage(Image colorImage)
        {
            Bitmap grayScaleImage = new Bitmap(colorImage.Width, colorImage.Height);
            Graphics g = Graphics.FromImage(grayScaleImage);

            // Each row is an input channel and each column an output channel, so every output
            // colour takes the same weighted sum. The fifth row and column are the translation
            // terms, zero apart from the required 1.
            ColorMatrix colorMatrix = new ColorMatrix(new float[][]
                {
                    new float[] {.3f, .3f, .3f, 0, 0},
                    new float[] {.59f, .59f, .59f, 0, 0},
                    new float[] {.11f, .11f, .11f, 0, 0},
                    new float[] {0, 0, 0, .7f, 0},
                    new float[] {0, 0, 0, 0, 1}
                });

            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(colorMatrix);

            g.DrawImage(colorImage, new System.Drawing.Rectangle(0, 0, colorImage.Width, colorImage.Height), 0, 0, colorImage.Width, colorImage.Height, GraphicsUnit.Pixel, ia);
            g.Dispose();

            return grayScaleImage;
        }

        /// <summary>
        /// Builds a new ImageList from every image collected since the last reset. The tree methods
        /// here dispose a TreeView's ImageList before dropping it.
        /// </summary>
        public static ImageList CreateImageList()
        {
            ImageList imageTypeList = new ImageList();
            imageTypeList.Images.AddRange(internalImageList.Values.ToArray());

            return imageTypeList;
        }

        /// <summary>
        /// Text doubles as Name so the node can be found by key. Any non-null list, even an empty
        /// one, gets the shared "Ports" icon, which the bus list node also uses.
        /// </summary>
        private static TreeNode CreateListTreeNode<T>(string text, IEntityList<T> entityList) where T : IEntity
        {
            TreeNode treeNode = new TreeNode(text);
            treeNode.Name = text;

            if(entityList != null)
            {
                AddImageInformationTo(treeNode, Resources.IconLoad, "Ports");
            }

            return treeNode;
        }
        /// <summary>
        /// The node gets an icon only when the entity, its Image and name are all non-null. The
        /// name is the icon key, so every entity of one kind shows the first image registered under
        /// it.
        /// </summary>
        private static GenericTreeNode<T> CreateGenericTreeNode<T>(T entity, string name = null) where T : IEntity
        {
            GenericTreeNode<T> treeNode = new GenericTreeNode<T>(entity);

            if(entity != null)
            {
                Image image = entity.Image;

                if(image != null)
                {
                    AddImageInformationTo(treeNode, image, name);
                }
            }

            return treeNode;
        }
        /// <summary>
        /// Without a name the node keeps the text and name its constructor gives it. Vector
        /// elements pass "P[i]" here, so Name matches the element form used in connection names.
        /// </summary>
        private static ScalarTreeNode<T> CreateScalarTreeNode<T>(T entity, string name = null) where T : IVpuPortEntity
        {
            ScalarTreeNode<T> treeNode = new ScalarTreeNode<T>(entity);

            if(name != null)
            {
                treeNode.Text = name;
                treeNode.Name = name;
            }

            return treeNode;
        }
        /// <summary>
        /// Text and Name are only overwritten when non-null, while both image indices are always
        /// set.
        /// </summary>
        private static TreeNode CreateScalarConnectionTreeNode<T> (string Text, string Name, int ImageIndex, int SelectedImageIndex, T entity) where T : class, IVpuPortEntity
        {
            ConnectionTreeNode<T> treeNode = new ConnectionTreeNode<T>(entity);
            
            if (Text != null)
            {
                treeNode.Text = Text;
            }
            if (Name != null)
            {
                treeNode.Name = Name;
            }
            treeNode.ImageIndex = ImageIndex;
            treeNode.SelectedImageIndex = SelectedImageIndex;
            
            return treeNode;
        }

        // VPU specific nodes are not handled by GenericTreeNode or ScalarTreeNode
        private static TreeNode CreateVpuNodes(IVpuEntity vpuEntity, bool onlyConfigurableEntities, string vpuLabel, string direction, bool Outgoing)
        {
            // The VPU's kind is its icon key, so all VPUs of one kind share an icon.
            TreeNode vpuNode = CreateGenericTreeNode(vpuEntity, vpuEntity.VpuKind.ToString());
            // The ports list node is added to the VPU node even when no port passes the filter.
            TreeNode vpuPortNode = CreateListTreeNode(vpuLabel + " " + TreeViewResources.VpuPortsNodeText, vpuEntity.VpuPorts);
            
            TreeNode portNode = null;
            // Ports whose Direction equals the direction argument are skipped, so passing "Out"
            // lists inbound ports and "In" lists outbound ones.
            foreach(IVpuPortEntity currentPort in vpuEntity.VpuPorts.Where(currentPort => currentPort.Direction != direction))
            {
                // Ports that are neither scalar nor vector get no node.
                if(currentPort.IsScalarPort)
                {
                    portNode = CreateScalarTreeNode(currentPort);
                    // Direction is part of the key, so inbound and outbound scalar ports get
                    // separate icon slots.
                    AddImageInformationTo(portNode, currentPort.Image, "ScalarPort" + currentPort.Direction);

                    if (Outgoing)
                    {
                        // A scalar port is read through its first data element, which has to exist
                        // or ElementAt throws. On the outgoing side each target in ConnectedTo
                        // gets its own connection node.
                        IVpuPortDataElementEntity portEnt = currentPort.DataElements.ElementAt(0);
                        IList<IVpuPortDataElementEntity> ConnectedToEntities = portEnt.ConnectedTo;
                        if (ConnectedToEntities != null)
                        {
                            foreach(IVpuPortDataElementEntity connectedToEntity in ConnectedToEntities)
                            {
                                // Entities are connected, so they need a connection node
                                CreateConnectionNode(portNode, connectedToEntity, currentPort, vpuEntity.Name, Outgoing);
                            }
                        }
                    }
                    else
                    {
                        // On the incoming side there is at most one source, ReceivedFrom, so at
                        // most one connection node.
                        IVpuPortDataElementEntity portEnt = currentPort.DataElements.ElementAt(0);
                        if (portEnt.ReceivedFrom != null)
                        {
                            // Entities are connected, so they need a connection node
                            CreateConnectionNode(portNode, portEnt.ReceivedFrom, currentPort, vpuEntity.Name, Outgoing);
                        }
                    }
                    vpuPortNode.Nodes.Add(portNode);
                }
                else if(currentPort.IsVectorPort)
                {
                    portNode = CreateVectorTreeNode(currentPort.PortArraySize, currentPort, vpuEntity.Name, Outgoing);
                    vpuPortNode.Nodes.Add(portNode);
                }
            }

            vpuNode.Nodes.Add(vpuPortNode);

            return vpuNode;
        }
        /// <summary>
        /// Returns null for a null entity. The port node shows "Name(size)", such as "P(4)", and
        /// its Tag is the port. Each data element becomes a child with Text "[i]", Name "P[i]" and
        /// Tag set to the element, which is how CreateVpuPortConnectionNodes tells element nodes
        /// from scalar port nodes.
        /// </summary>
        private static TreeNode CreateVectorTreeNode<T>(uint size, T entity, string vpuEntityName, bool Outgoing) where T : class, IVpuPortEntity
        {
            if(entity != null)
            {
                string text = string.Format("{0}({1})", entity.Name, size);
                TreeNode vectorPortNode = new TreeNode(text)
                {
                    Name = text
                };
                vectorPortNode.Tag = entity;

                if(entity.Image != null)
                {
                    AddImageInformationTo(vectorPortNode, entity.Image, "VectorPort" + entity.Direction);
                }

                foreach(IVpuPortDataElementEntity dataElement in entity.DataElements)
                {
                    text = string.Format("{0}[{1}]", entity.Name, dataElement.ElementIndex);
                    ScalarTreeNode<T> dataElementNode = CreateScalarTreeNode(entity, text);
                    dataElementNode.Tag = dataElement;
                    dataElementNode.Text = string.Format("[{0}]", dataElement.ElementIndex);
                    AddImageInformationTo(dataElementNode, dataElement.Image, "ScalarPort" + entity.Direction);

                    // Applies the same connection rules as scalar ports, per element: every
                    // ConnectedTo target when outgoing, the single ReceivedFrom source when
                    // incoming.
                    if (Outgoing)
                    {
                        if (dataElement.ConnectedTo != null)
                        {
                            foreach (IVpuPortDataElementEntity ConnectedToEntity in dataElement.ConnectedTo)
                            {
                                CreateConnectionNode(dataElementNode, ConnectedToEntity, entity, vpuEntityName, true);
                            }
                        }
                    }
                    else
                    {
                        if (dataElement.ReceivedFrom != null)
                        {
                            CreateConnectionNode(dataElementNode, dataElement.ReceivedFrom, entity, vpuEntityName, false);
                        }
                    }
                    
                    vectorPortNode.Nodes.Add(dataElementNode);
                }

                return vectorPortNode;
            }

            return null;
        }
        /// <summary>
        /// Throws for a null project before touching the tree. Replaces the tree's nodes with one
        /// top-level "Incoming" VPU node per VPU that lists the ports that are not outbound. The
        /// old ImageList is disposed and left unset, and the icon dictionaries are not reset here.
        /// </summary>
        public static void CreateInTree(IProject projectEntity, TreeView treeView, bool onlyConfigurable, bool clearImagelist)
        {
            if(projectEntity == null)
            {
                throw new ArgumentNullException(TreeViewResources.TreeNodeFactoryNullArgMsg);
            }

            treeView.Nodes.Clear();
            treeView.ImageList?.Dispose();
            treeView.ImageList = null;

            // Select is lazy, so each VPU node is built just as the loop adds it.
            IEnumerable < TreeNode > vpuNodeList = projectEntity.Vpus.Select(currentVpu => CreateVpuNodes(currentVpu, onlyConfigurable, 
                "Incoming", VpuPortDirection.Out.ToString(), false));
            foreach(TreeNode vpuNode in vpuNodeList)
            {
                treeView.Nodes.Add(vpuNode);
            }
        }
        /// <summary>
        /// Nodes are cleared before the null check, so a null project leaves an empty tree and then
        /// throws. With clearImagelist set, the ImageList and both icon dictionaries are reset, so
        /// icon indices restart at 0. A single root is then built with Configuration first, one
        /// "Outgoing" VPU node per VPU showing the ports that are not inbound, and an optional bus
        /// list last.
        /// </summary>
        internal static void CreateOutTree(IProject projectEntity, TreeView treeView, bool onlyConfigurable, bool clearImagelist)
        {
            treeView.Nodes.Clear();

            if(clearImagelist)
            {
                treeView.ImageList?.Dispose();
                treeView.ImageList = null;
                ClearInternalImageList();
                ClearInternalEntityTypes();
            }

            if(projectEntity != null)
            {
                // Insert Project Node, [Project [Configuration] [TeNodes]]
                var projectNode = CreateGenericTreeNode(projectEntity, "Project");
                projectNode.Nodes.Add(CreateGenericTreeNode(projectEntity.ProjectConfiguration, "Configuration"));

                // Insert *.tex Nodes
                foreach(TreeNode vpuNode in projectEntity.Vpus.Select(currentVpu => CreateVpuNodes(currentVpu, onlyConfigurable, "Outgoing", VpuPortDirection.In.ToString(), true)))
                {
                    projectNode.Nodes.Add(vpuNode);
                }

                // Insert Bus List
                if(!onlyConfigurable && projectEntity.Buses.Count > 0)
                {
                    // The bus list appears only when onlyConfigurable is off and at least one bus
                    // exists. As a plain TreeNode it has no Tag, which CreateVpuNode depends on to
                    // keep new VPUs ahead of it.
                    TreeNode busListNode = CreateListTreeNode(TreeViewResources.BusesNodeText, projectEntity.Buses);

                    foreach(IBusEntity busEntity in projectEntity.Buses)
                    {
                        busListNode.Nodes.Add(CreateGenericTreeNode(busEntity, "Bus"));
                    }
                    projectNode.Nodes.Add(busListNode);
                }

                // Insert Root Node
                treeView.Nodes.Add(projectNode);
                // The root is expanded so its VPU and bus children show at once.
                projectNode.Expand();
            }
            else
            {
                throw new ArgumentNullException(TreeViewResources.TreeNodeFactoryNullArgMsg);
            }
        }
        /// <summary>
        /// Unlike CreateOutTree, this leaves the icon dictionaries intact.
        /// </summary>
        internal static void ClearTree(TreeView treeView)
        {
            treeView.Nodes.Clear();
            // .NET Framework drops the selection with the nodes; Mono keeps it, and the grid and
            // Ctrl+Del would still act on the closed project's node
            treeView.SelectedNode = null;
            treeView.ImageList?.Dispose();
            treeView.ImageList = null;
        }

        #region Dynamically update "track only outgoing" and "track only incoming" TreeViews
        /// <summary>
        /// Adds nodes for newly added VPUs to an existing view, taking label and side from the
        /// TreeView's Name. A view with any other name gets an empty label and is treated as
        /// incoming. As in CreateVpuNodes, direction is the port direction to hide.
        /// </summary>
        public static void CreateVpuNode(IList<IVpuEntity> vpus, TreeView treeView, bool onlyConfigurable, string direction)
        {
            string vpuLabel = string.Empty;
            bool Outgoing = false;
            if (treeView.Name == "projectTreeView_OutgoingPorts")
            {
                vpuLabel = "Outgoing";
                Outgoing = true;
            }
            else if (treeView.Name == "projectTreeView_IncomingPorts")
            {
                vpuLabel = "Incoming";
                Outgoing = false;
            }
            // Determine location of next VPU tree node
            if (treeView.Nodes.Count > 0)
            {
                if (Outgoing)
                {
                    TreeNode rootTreeNode = treeView.Nodes[0];

                    // Insert tree node after the last tree node that holds an entity
                    int indexToInsert = rootTreeNode.Nodes.Count;
                    // Steps back over trailing root children whose Tag is null, such as the bus
                    // list. If only the last of three children is untagged, the index starts at 2,
                    // so new VPUs go before it.
                    while (indexToInsert > 0 && rootTreeNode.Nodes[indexToInsert - 1].Tag == null)
                    {
                        indexToInsert--;
                    }
                    // Create and insert tree node
                    foreach (TreeNode treeNode in vpus.Select(currentVpu => CreateVpuNodes(currentVpu, onlyConfigurable, vpuLabel, direction, Outgoing)))
                    {
                        // Incrementing after each insert keeps several new VPUs in list order.
                        rootTreeNode.Nodes.Insert(indexToInsert, treeNode);
                        indexToInsert++;
                    }
                }
                else
                {
                    // Create and insert tree node
                    foreach (TreeNode treeNode in vpus.Select(currentVpu => CreateVpuNodes(currentVpu, onlyConfigurable, vpuLabel, direction, Outgoing)))
                    {
                        // The incoming view has no project root, so VPU nodes go at top level, as
                        // in CreateInTree.
                        treeView.Nodes.Add(treeNode);
                    }
                }
            }
            // In case the tree view doesn't contain yet no tree nodes, simply
            // insert the new tree node at the end.
            else
            {
                // Create and insert tree node
                foreach (TreeNode treeNode in vpus.Select(currentVpu => CreateVpuNodes(currentVpu, onlyConfigurable, vpuLabel, direction, Outgoing)))
                {
                    // In an empty view, nodes are appended at top level on either side.
                    treeView.Nodes.Add(treeNode);
                }
            }
            return;
        }

        public static void CreateVpuPortConnectionNodes(TreeNode targetNode, TreeNode sourceNode)
        {   // for selected target Node, create a connection node as child node showing the incoming source
            // for selected source node, create a connection node as child node showing the outgoing target
            // in addition the selected target or source node must receive the source/outgoing target node as image index to highlight this node with
            string sourceVpuNodeText;
            // A vector element node, tagged with its data element, sits one level deeper than a
            // scalar port node. The chain is element, vector port, ports list, VPU, against port,
            // ports list, VPU, so either walk ends at the VPU node's Text.
            if (sourceNode.Tag is IVpuPortDataElementEntity)
            {
                sourceVpuNodeText = sourceNode.Parent.Parent.Parent.Text;
            }
            else
            {
                sourceVpuNodeText = sourceNode.Parent.Parent.Text;
            }
            string targetVpuNodeText;
            if (targetNode.Tag is IVpuPortDataElementEntity)
            {
                targetVpuNodeText = targetNode.Parent.Parent.Parent.Text;
            }
            else
            {
                targetVpuNodeText = targetNode.Parent.Parent.Text;
            }
            // Each name reads "port (VPU: vpu)". Both connection nodes share ConnectionNameAny,
            // source part first and then target, for example "A (VPU: V1)B (VPU: V2)", which is
            // the same order CreateConnectionNode uses.
            string NameOnOutSignalTree = targetNode.Name + " (VPU: " + targetVpuNodeText + ")";
            string NameOnInSignalTree = sourceNode.Name + " (VPU: " + sourceVpuNodeText + ")";
            string ConnectionNameAny = NameOnInSignalTree + NameOnOutSignalTree;

            // create a tree node to show the target/incoming connected source in auto expand mode
            CreateVpuPortConnectionNode(targetNode, NameOnInSignalTree, ConnectionNameAny, sourceNode.ImageIndex, sourceNode.SelectedImageIndex);

            // create a tree node to show the source/outgoing connected target in auto expand mode
            CreateVpuPortConnectionNode(sourceNode, NameOnOutSignalTree, ConnectionNameAny, targetNode.ImageIndex, targetNode.SelectedImageIndex);
        }

        /// <summary>
        /// The Tag is read as a port entity and becomes null if it is anything else. The new
        /// child's Tag is then replaced by the marker string "IVpuPortConnection", and Expand makes
        /// the child visible.
        /// </summary>
        private static void CreateVpuPortConnectionNode(TreeNode Node, string Text, string Name, int ImageIndex, int SelectedImageIndex)
        {
            IVpuPortEntity entity = Node.Tag as IVpuPortEntity;
            TreeNode node = CreateScalarConnectionTreeNode(Text, Name, ImageIndex, SelectedImageIndex, entity);
            node.Tag = "IVpuPortConnection";

            Node.Nodes.Add(node);
            Node.Expand();
        }

        /// <summary>
        /// Text names the far end, as "P (VPU: V)" for a scalar port or "P[2] (VPU: V)" for element
        /// 2 of a vector port. Name joins the near end "Node.Name (VPU: vpuName)" with the far end,
        /// source first: outgoing puts the near end first and incoming the far end. Both icon
        /// indices start at 0.
        /// </summary>
        private static void CreateConnectionNode(TreeNode Node, IVpuPortDataElementEntity connect, IVpuPortEntity port, string vpuName, Boolean outgoing)
        {
            string ConnectionName = string.Empty;
            if (connect.HostVpuPort.IsScalarPort)
            {
                ConnectionName = connect.VpuPortName + " (VPU: " + connect.VpuName + ")";
            }
            else
            {
                ConnectionName = string.Format("{0}[{1}] (VPU: {2})", connect.VpuPortName, connect.ElementIndex, connect.VpuName);
            }

            string ConnectionNameAny = Node.Name + " (VPU: " + vpuName + ")";
            if (outgoing)
            {
                ConnectionNameAny = ConnectionNameAny + ConnectionName;
            }
            else
            {
                ConnectionNameAny = ConnectionName + ConnectionNameAny;
            }

            TreeNode node = CreateScalarConnectionTreeNode(ConnectionName, ConnectionNameAny, 0, 0, port);
            node.Tag = "IVpuPortConnection";

            if (outgoing)
            {
                // Outgoing nodes appear over incoming nodes, add icon
                TreeNode correspondingNode = MainForm.Instance.editorController.CorrespondingConnectionNode(CommandFactory.Instance.treeViewIncomingPorts, node);
                // The matching connection node in the incoming view has the same Name, and its
                // parent is the target port. That port's icons are copied, so this node shows the
                // port it feeds. This needs MainForm.Instance and CommandFactory.Instance with
                // both views in place.
                if (correspondingNode != null)
                {
                    node.SelectedImageIndex = correspondingNode.Parent.SelectedImageIndex;
                    node.ImageIndex = correspondingNode.Parent.ImageIndex;
                }

            }
            else
            {
                // Incoming nodes appear under outgoing nodes, ensure that icon is set here
                TreeNode correspondingNode = MainForm.Instance.editorController.CorrespondingConnectionNode(CommandFactory.Instance.treeViewOutgoingPorts, node);
                // Here the copy goes both ways: this node takes the source port's icons, and the
                // outgoing connection node takes this target port's icons. This way the pair
                // matches whichever tree gets its node second.
                if (correspondingNode != null)
                {
                    node.SelectedImageIndex = correspondingNode.Parent.SelectedImageIndex;
                    node.ImageIndex = correspondingNode.Parent.ImageIndex;

                    // Also ensure that outgoing node is properly coloured
                    correspondingNode.SelectedImageIndex = Node.SelectedImageIndex;
                    correspondingNode.ImageIndex = Node.ImageIndex;
                }
            }

            Node.Nodes.Add(node);
            Node.Expand();
        }

        #endregion Dynamically update "track only outgoing" and "track only incoming" TreeViews
    }
}
