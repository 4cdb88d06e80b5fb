#!/usr/bin/env python3
"""SQL Server stand-in for webSetup: a small TDS 7.4 server on this machine's loopback, without
encryption, enough for Mono's System.Data.SqlClient. Each database is a SQLite file at its .mdf path.

It understands CREATE DATABASE name [ON (... FILENAME = '...mdf') LOG ON (... FILENAME = '...ldf')],
USE name and EXEC sp_attach_db (values inline or from sp_executesql's NVARCHAR parameters); any other
statement runs through SQLite on the current database. A failure goes back as an ERROR token, class 16,
with the real message. Backslashes in file names are path separators, as on Windows.

Settings, from the environment:
  SQLSERVER_PORT      port on 127.0.0.1 (1433)
  SQLSERVER_LOGIN     the one login (sa)
  SQLSERVER_PASSWORD  its password (webSetup)
  SQLSERVER_DATA      folder of its record of databases (databases.json), of master.mdf and of the
                      databases created without FILENAME (data beside this file)
"""
import json
import os
import re
import socketserver
import sqlite3
import struct
import threading

PORT = int(os.environ.get("SQLSERVER_PORT", "1433"))
LOGIN = os.environ.get("SQLSERVER_LOGIN", "sa")
PASSWORD = os.environ.get("SQLSERVER_PASSWORD", "webSetup")
DATA = os.path.abspath(os.environ.get("SQLSERVER_DATA", os.path.join(os.path.dirname(__file__), "data")))
RECORD = os.path.join(DATA, "databases.json")
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General_CI_AS
lock = threading.Lock()

NAME = r"(\[[^\]]+\]|\"[^\"]+\"|[\w@#$]+)"
USE = re.compile(r"\s*USE\s+" + NAME + r"\s*;?", re.I)
CREATE = re.compile(r"\s*CREATE\s+DATABASE\s+" + NAME
                    + r"(?:\s+ON\s+(?:PRIMARY\s*)?\((.*?)\)\s*LOG\s+ON\s*\((.*?)\))?\s*;?", re.I | re.S)
ATTACH = re.compile(r"\s*EXEC(?:UTE)?\s+(?:master\.dbo\.)?sp_attach_db\s+"
                    r"((?:(?:@\w+\s*=\s*)?(?:@\w+|N?'(?:[^']|'')*')\s*,?\s*)+);?", re.I)
ARGUMENT = re.compile(r"(?:@(\w+)\s*=\s*)?(@\w+|N?'(?:[^']|'')*')")
NEXT = re.compile(r"^\s*(?:USE\s|CREATE\s+DATABASE\s|EXEC(?:UTE)?\s+(?:master\.dbo\.)?sp_attach_db\s)", re.I | re.M)
FILENAME = re.compile(r"FILENAME\s*=\s*N?'((?:[^']|'')*)'", re.I)


class SqlError(Exception):
    def __init__(self, number, message):
        Exception.__init__(self, message)
        self.number = number


def host_path(name):
    return os.path.abspath(name.replace("\\", "/"))


def unquote(name):
    return name[1:-1] if name[0] in "[\"" else name


def load_record():
    if not os.path.exists(RECORD):
        return {}
    with open(RECORD, encoding="utf-8") as f:
        return json.load(f)


def check_free(name):
    """The caller holds the lock."""
    if name.lower() in load_record() or name.lower() == "master":
        raise SqlError(1801, "Database '%s' already exists. Choose a different database name." % name)


def add_database(name, mdf, ldf):
    """The caller holds the lock."""
    record = load_record()
    record[name.lower()] = {"name": name, "mdf": mdf, "ldf": ldf}
    with open(RECORD, "w", encoding="utf-8") as f:
        json.dump(record, f, ensure_ascii=False, indent=1)


def data_file(database):
    if database.lower() == "master":
        return os.path.join(DATA, "master.mdf")
    with lock:
        return load_record()[database.lower()]["mdf"]


# ---- TDS tokens ----

def b_varchar(text):
    return struct.pack("<B", len(text)) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def token(kind, data):
    return struct.pack("<BH", kind, len(data)) + data


def env_change(kind, new, old):
    return token(0xE3, struct.pack("<B", kind) + new + old)


def error(number, message, severity=16):
    return token(0xAA, struct.pack("<iBB", number, 1, severity) + us_varchar(message)
                 + b_varchar("stand-in") + b_varchar("") + struct.pack("<i", 1))


def done(status=0, count=0, kind=0xFD):
    return struct.pack("<BHHQ", kind, status, 0, count)


def prelogin_reply():
    options = [(0, bytes([11, 0, 0, 0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (3, b""), (4, b"\x00")]
    head, body, offset = b"", b"", 5 * len(options) + 1
    for kind, value in options:
        head += struct.pack(">BHH", kind, offset + len(body), len(value))
        body += value
    return head + b"\xFF" + body


def parse_rpc(data):
    """Gives the procedure (id or name) and its parameters as (name, value) pairs."""
    length, = struct.unpack_from("<H", data, 0)
    if length == 0xFFFF:
        proc, = struct.unpack_from("<H", data, 2)
        pos = 4
    else:
        proc = data[2:2 + 2 * length].decode("utf-16-le")
        pos = 2 + 2 * length
    pos += 2
    params = []
    while pos < len(data) and data[pos] not in (0x80, 0xFF):
        length = data[pos]
        name = data[pos + 1:pos + 1 + 2 * length].decode("utf-16-le")
        pos += 1 + 2 * length + 1
        kind = data[pos]
        if kind != 0xE7:
            raise SqlError(8016, "The stand-in takes only NVARCHAR parameters (type 0x%02X)." % kind)
        size, = struct.unpack_from("<H", data, pos + 1)
        pos += 8
        if size == 0xFFFF:
            total, = struct.unpack_from("<Q", data, pos)
            pos += 8
            value = None if total == 0xFFFFFFFFFFFFFFFF else b""
            while value is not None:
                chunk, = struct.unpack_from("<I", data, pos)
                pos += 4
                if chunk == 0:
                    break
                value += data[pos:pos + chunk]
                pos += chunk
        else:
            length, = struct.unpack_from("<H", data, pos)
            pos += 2
            value = None if length == 0xFFFF else data[pos:pos + length]
            pos += 0 if length == 0xFFFF else length
        params.append((name, None if value is None else value.decode("utf-16-le")))
    return proc, params


# ---- statements ----

class Session:
    def __init__(self):
        self.database = "master"

    def run(self, sql, params):
        """Runs a batch; gives the ENVCHANGE tokens of its USE statements and the rows it changed.
        params: the values of @names, keyed without '@' in lower case."""
        tokens, count = b"", 0
        while sql.strip():
            match = USE.match(sql) or CREATE.match(sql) or ATTACH.match(sql)
            if match is None:
                following = NEXT.search(sql, 1)
                end = following.start() if following else len(sql)
                count += self.sqlite(sql[:end], params)
                sql = sql[end:]
                continue
            if match.re is USE:
                tokens += self.use(unquote(match.group(1)))
            elif match.re is CREATE:
                self.create(unquote(match.group(1)), match.group(2), match.group(3))
            else:
                self.attach(match.group(1), params)
            sql = sql[match.end():]
        return tokens, count

    def use(self, name):
        with lock:
            if name.lower() != "master" and name.lower() not in load_record():
                raise SqlError(911, "Database '%s' does not exist. Make sure that the name is entered correctly." % name)
        old, self.database = self.database, name
        return env_change(1, b_varchar(name), b_varchar(old))

    def create(self, name, data, log):
        mdf = FILENAME.search(data or "")
        ldf = FILENAME.search(log or "")
        mdf = host_path(mdf.group(1).replace("''", "'")) if mdf else os.path.join(DATA, name + ".mdf")
        ldf = host_path(ldf.group(1).replace("''", "'")) if ldf else os.path.join(DATA, name + "_log.ldf")
        with lock:
            check_free(name)
            for path in (mdf, ldf):
                if os.path.exists(path):
                    raise SqlError(5170, "Cannot create file '%s' because it already exists." % path)
            sqlite3.connect(mdf).close()
            open(ldf, "wb").close()
            add_database(name, mdf, ldf)

    def attach(self, arguments, params):
        values, names = {}, ["dbname", "filename1", "filename2"]
        for i, (name, value) in enumerate(ARGUMENT.findall(arguments)):
            if value.startswith("@"):
                value = params.get(value[1:].lower())
            else:
                value = value.lstrip("Nn")[1:-1].replace("''", "'")
            values[(name or names[min(i, 2)]).lower()] = value
        files = [host_path(values.get("filename1") or ""), host_path(values.get("filename2") or "")]
        for path in files:
            if not os.path.isfile(path):
                raise SqlError(5120, 'Unable to open the physical file "%s". Operating system error 2.' % path)
        with lock:
            check_free(values.get("dbname") or "")
            add_database(values.get("dbname") or "", files[0], files[1])

    def sqlite(self, sql, params):
        db = sqlite3.connect(data_file(self.database))
        try:
            if params:
                db.execute(sql, params)
            else:
                db.executescript(sql)
            db.commit()
            return db.total_changes
        finally:
            db.close()


# ---- connections ----

class Connection(socketserver.BaseRequestHandler):
    def receive(self):
        kind, data = None, b""
        while True:
            head = self.exactly(8)
            if head is None:
                return None, None
            kind, status, length = struct.unpack(">BBH", head[:4])
            data += self.exactly(length - 8)
            if status & 1:
                return kind, data

    def exactly(self, n):
        data = b""
        while len(data) < n:
            more = self.request.recv(n - len(data))
            if not more:
                return None
            data += more
        return data

    def send(self, data):
        number = 1
        while True:
            part, data = data[:4088], data[4088:]
            self.request.sendall(struct.pack(">BBHHBB", 4, 0 if data else 1, len(part) + 8, 51, number, 0) + part)
            number = (number + 1) % 256
            if not data:
                return

    def handle(self):
        session = Session()
        while True:
            kind, data = self.receive()
            if kind is None:
                return
            if kind == 0x12:
                self.send(prelogin_reply())
            elif kind == 0x10:
                if not self.login(data, session):
                    return
            elif kind == 0x06:
                self.send(done(0x20))
            elif kind in (0x01, 0x03):
                data = data[struct.unpack_from("<I", data)[0]:]
                self.send(self.request_reply(kind, data, session))
            else:
                self.send(error(50000, "The stand-in does not take TDS packets of type %d." % kind) + done(2))

    def request_reply(self, kind, data, session):
        final = 0xFD if kind == 0x01 else 0xFE
        try:
            if kind == 0x01:
                tokens, count = session.run(data.decode("utf-16-le"), {})
            else:
                proc, params = parse_rpc(data)
                if proc != 10:
                    raise SqlError(2812, "Could not find stored procedure '%s'." % proc)
                values = dict((name.lstrip("@").lower(), value) for name, value in params[2:])
                tokens, count = session.run(params[0][1], values)
            return tokens + done(0x10, count, final)
        except SqlError as e:
            return error(e.number, str(e)) + done(2, 0, final)
        except (sqlite3.Error, OSError, KeyError, ValueError) as e:
            return error(50000, str(e)) + done(2, 0, final)

    def login(self, data, session):
        def field(pos):
            offset, length = struct.unpack_from("<HH", data, pos)
            return data[offset:offset + 2 * length]
        user = field(40).decode("utf-16-le")
        password = bytes((((b ^ 0xA5) & 0x0F) << 4) | ((b ^ 0xA5) >> 4) for b in field(44)).decode("utf-16-le")
        if user != LOGIN or password != PASSWORD:
            self.send(error(18456, "Login failed for user '%s'." % user, 14) + done(2))
            return False
        session.database = field(68).decode("utf-16-le") or "master"
        self.send(env_change(1, b_varchar(session.database), b_varchar("master"))
                  + env_change(7, b"\x05" + COLLATION, b"\x00")
                  + token(0xAD, b"\x01" + bytes([0x74, 0, 0, 4]) + b_varchar("SQL Server stand-in") + bytes([11, 0, 0, 0]))
                  + env_change(4, b_varchar("4096"), b_varchar("4096"))
                  + done())
        return True


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    os.makedirs(DATA, exist_ok=True)
    sqlite3.connect(os.path.join(DATA, "master.mdf")).close()
    with Server(("127.0.0.1", PORT), Connection) as server:
        print("SQL Server stand-in on 127.0.0.1,%d, data in %s" % (PORT, DATA), flush=True)
        server.serve_forever()
