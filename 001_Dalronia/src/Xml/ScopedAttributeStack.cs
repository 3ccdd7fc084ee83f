/*
 * Keeps a stack of attribute tables, one pushed per element through the subclass's Parse. A name
 * is looked up from the innermost table outwards, and null tables are skipped. Save sets the whole
 * stack aside and starts an empty one. Restore brings back a copy of the saved stack and needs an
 * earlier Save, because copying a null list throws.
 */
namespace Dalronia.Xml {
using System.Collections;
using System.Xml;
internal abstract class ScopedAttributeStack {
protected ArrayList attributeScopes;
private ArrayList savedScopes;
public abstract Hashtable Parse(XmlReader reader);
public ScopedAttributeStack() {
attributeScopes=new ArrayList();
}
public void Push(XmlReader reader) {
attributeScopes.Add(Parse(reader));
}
public void Pop() {
int last=attributeScopes.Count-1;
if (0<=last) attributeScopes.RemoveAt(last);
}
public string Get(string name) {
string value=null;
for (int i=attributeScopes.Count-1;i>=0;i--) {
Hashtable scope=attributeScopes[i] as Hashtable;
if (scope!=null) {
value=(string)scope[name];
if (value!=null) return value;
}
}
return null;
}
public void Save() {
savedScopes=new ArrayList(attributeScopes);
attributeScopes=new ArrayList();
}
public void Restore() {
attributeScopes=new ArrayList(savedScopes);
}
}}
