/*
 * One pending deferred save: the target path and the object to write there, where a null object
 * means the file is deleted.
 */
using System;

namespace sellario
{
    class SaveFileInfo
    {
        public Object obj;
        public string path;

        public SaveFileInfo(string path, Object obj)
        {
            this.obj = obj;
            this.path = path;
        }
    }
}
