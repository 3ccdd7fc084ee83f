/*
 * Signature of a callback that receives a part owner, a part state and a part name.
 */
namespace Archive.Events {

    public delegate void PartEventHandler(PartOwner owner, PartState state, string name);
}
