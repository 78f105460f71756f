// Stand-in for the host program's project items: an item's ID starts with its assembly's path and ':'.
using System.Collections.Generic;
using System.Reflection;

namespace Refractor.Common
{
    public class BaseItem
    {
        private string _id;
        public string Name;
        public BaseItem Parent;

        public BaseItem(string id, string name, BaseItem parent)
        {
            _id = id;
            Name = name;
            Parent = parent;
        }

        public string GetID()
        {
            return _id;
        }
    }

    public class AssemblyItem : BaseItem
    {
        public Assembly AsmRef;

        public AssemblyItem(string path, Assembly asm)
            : base(path + ":", asm.GetName().Name, null)
        {
            AsmRef = asm;
        }
    }

    public class TypeItem : BaseItem
    {
        public List<MethodItem> Methods = new List<MethodItem>();

        public TypeItem(AssemblyItem parent, System.Type type)
            : base(parent.GetID() + type.FullName, type.Name, parent)
        {
        }
    }

    public class MethodItem : BaseItem
    {
        public MethodInfo MethodInfo;

        public MethodItem(TypeItem parent, MethodInfo mi)
            : base(parent.GetID() + ":" + mi, mi.Name, parent)
        {
            MethodInfo = mi;
        }
    }
}
