# Stand-in for the DalbeVan Mail client (app/launch_client.py): it shows no window and holds
# no mail code, and only reports what it got from the launcher.
import os
import sys

print("DalbeVan Mail client started: working folder %s, isolated %s, TCL_LIBRARY %s, TK_LIBRARY %s"
      % (os.getcwd(), bool(sys.flags.isolated), os.environ.get("TCL_LIBRARY"), os.environ.get("TK_LIBRARY")))
