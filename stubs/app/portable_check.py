# Stand-in for the runtime check of DalbeVan Mail (app/portable_check.py): it reports on the
# Python that runs it and exits 0 when that Python runs isolated with no PYTHONHOME or PYTHONPATH.
import os
import sys

isolated = bool(sys.flags.isolated)
variables = [name for name in ("PYTHONHOME", "PYTHONPATH") if name in os.environ]
print("Python %s at %s" % (sys.version.split()[0], sys.executable))
print("isolated: %s" % isolated)
print("PYTHONHOME or PYTHONPATH set: %s" % (", ".join(variables) or "no"))
sys.exit(0 if isolated and not variables else 1)
