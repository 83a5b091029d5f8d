/*
 * Holds settings for five numbered trend nodes, each with factory, tag, digital-name and
 * float32-name strings plus show, digital and float32 flags, and a separate object holding a list
 * of tags. Clone makes a shallow copy of a node, and RestoreObject copies only the flags back from
 * another node. Together they let a node's flags be reset from an earlier copy while its names
 * stay as they are.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;
using lanlaLor.ViewModels;

namespace lanlaLor.Models
{
    /// <summary>
    /// Groups 1 to 5 repeat the same seven properties, so a change to one group's shape must be
    /// repeated in the other groups and in RestoreObject.
    /// </summary>
    public class TrendDataNode : System.ComponentModel.INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Typed wrapper over the explicit ICloneable.Clone. The 'as' cast cannot yield null here,
        /// because MemberwiseClone returns an object of this instance's runtime type.
        /// </summary>
        public TrendDataNode Clone()
        {
            return (this as ICloneable).Clone() as TrendDataNode;
        }
        object ICloneable.Clone()
        {
            // MemberwiseClone copies each field shallowly. The copy shares the string references,
            // which is harmless since strings are immutable. It also shares the PropertyChanged
            // delegate, so handlers subscribed to the original are also attached to the copy.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Every string property starts as null, so readers must handle an unset factory, tag or
        /// name.
        /// </summary>
        public string FactoryNode1 { get; set; } = null;

        public string TagNode1 { get; set; } = null;

        public string DigitalNameNode1 { get; set; } = null;

        public string Float32NameNode1 { get; set; } = null;

        public bool IsShowNode1 { get; set; } = false;

        public bool IsDigitalNode1 { get; set; } = false;

        public bool IsFloat32Node1 { get; set; } = false;

        public string FactoryNode2 { get; set; } = null;

        public string TagNode2 { get; set; } = null;

        public string DigitalNameNode2 { get; set; } = null;

        public string Float32NameNode2 { get; set; } = null;

        public bool IsShowNode2 { get; set; } = false;

        public bool IsDigitalNode2 { get; set; } = false;

        public bool IsFloat32Node2 { get; set; } = false;

        public string FactoryNode3 { get; set; } = null;

        public string TagNode3 { get; set; } = null;

        public string DigitalNameNode3 { get; set; } = null;

        public string Float32NameNode3 { get; set; } = null;

        public bool IsShowNode3 { get; set; } = false;

        public bool IsDigitalNode3 { get; set; } = false;

        public bool IsFloat32Node3 { get; set; } = false;

        public string FactoryNode4 { get; set; } = null;

        public string TagNode4 { get; set; } = null;

        public string DigitalNameNode4 { get; set; } = null;

        public string Float32NameNode4 { get; set; } = null;

        public bool IsShowNode4 { get; set; } = false;

        public bool IsDigitalNode4 { get; set; } = false;

        public bool IsFloat32Node4 { get; set; } = false;

        public string FactoryNode5 { get; set; } = null;

        public string TagNode5 { get; set; } = null;

        public string DigitalNameNode5 { get; set; } = null;

        public string Float32NameNode5 { get; set; } = null;

        public bool IsShowNode5 { get; set; } = false;

        public bool IsDigitalNode5 { get; set; } = false;

        public bool IsFloat32Node5 { get; set; } = false;


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies only the fifteen bool flags from oldTrendDataNode, while the factory, tag and
        /// name strings keep this node's values. A null argument throws NullReferenceException on
        /// the first assignment, before any flag changes.
        /// </summary>
        public void RestoreObject(TrendDataNode oldTrendDataNode)
        {
            this.IsShowNode1 = oldTrendDataNode.IsShowNode1;
            this.IsDigitalNode1 = oldTrendDataNode.IsDigitalNode1;
            this.IsFloat32Node1 = oldTrendDataNode.IsFloat32Node1;

            this.IsShowNode2 = oldTrendDataNode.IsShowNode2;
            this.IsDigitalNode2 = oldTrendDataNode.IsDigitalNode2;
            this.IsFloat32Node2 = oldTrendDataNode.IsFloat32Node2;

            this.IsShowNode3 = oldTrendDataNode.IsShowNode3;
            this.IsDigitalNode3 = oldTrendDataNode.IsDigitalNode3;
            this.IsFloat32Node3 = oldTrendDataNode.IsFloat32Node3;

            this.IsShowNode4 = oldTrendDataNode.IsShowNode4;
            this.IsDigitalNode4 = oldTrendDataNode.IsDigitalNode4;
            this.IsFloat32Node4 = oldTrendDataNode.IsFloat32Node4;

            this.IsShowNode5 = oldTrendDataNode.IsShowNode5;
            this.IsDigitalNode5 = oldTrendDataNode.IsDigitalNode5;
            this.IsFloat32Node5 = oldTrendDataNode.IsFloat32Node5;
        }
    }

    public class TrendNaviPara
    {   
        /// <summary>
        /// Starts as an empty list, so tags can be added without a null check unless the setter
        /// later assigns null.
        /// </summary>
        public List<string> Tags { get; set; } = new List<string>();        
    }
}
