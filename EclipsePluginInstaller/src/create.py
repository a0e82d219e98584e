"""PyCreate: drives an iRobot Create, or the Roomba Simulator, through its Open Interface.

    import create
    robot = create.Create()        # the simulator listens on 127.0.0.1:65000
    robot.start()
    robot.safe()
    robot.drive(200, 32768)        # 200 mm/s straight ahead
    robot.waitDistance(500)
    robot.drive(0, 32768)
    print(robot.sensor(7))         # bumpers and wheel drops
    robot.close()
"""
import socket
import struct

START, SAFE, FULL, DRIVE, LEDS, SONG, PLAY, SENSORS, DRIVE_DIRECT = 128, 131, 132, 137, 139, 140, 141, 142, 145
WAIT_TIME, WAIT_DIST, WAIT_ANGLE = 155, 156, 157

# Packets that answer two bytes (signed, high byte first); packets 7 to 42 not listed answer one.
TWO_BYTE_PACKETS = {19, 20, 22, 23, 25, 26, 27, 28, 29, 30, 31, 33, 39, 40, 41, 42}


def _word(value):
    """A 16-bit value as the two bytes the Create expects, high byte first."""
    return [(value >> 8) & 0xFF, value & 0xFF]


class Create:
    """A connection to a Create (or the simulator) over TCP."""

    def __init__(self, host='127.0.0.1', port=65000):
        self.connection = socket.create_connection((host, port))

    def send(self, *data):
        """Sends Open Interface bytes as they are."""
        self.connection.sendall(bytes(data))

    def start(self):
        self.send(START)

    def safe(self):
        self.send(SAFE)

    def full(self):
        self.send(FULL)

    def drive(self, velocity, radius):
        """Drives at velocity mm/s on a turn of radius mm (32768 drives straight, 1 and -1 spin)."""
        self.send(DRIVE, *(_word(velocity) + _word(radius)))

    def driveDirect(self, right, left):
        """Sets the right and left wheel speeds in mm/s."""
        self.send(DRIVE_DIRECT, *(_word(right) + _word(left)))

    def setLEDs(self, bits, color, intensity):
        """bits: 2 lights Play, 8 lights Advance; color 0 (green) to 255 (red) of the Power LED."""
        self.send(LEDS, bits, color, intensity)

    def setSong(self, number, notes):
        """Stores song number as a list of (note, duration in 1/64 s) pairs."""
        data = [SONG, number, len(notes)]
        for note, duration in notes:
            data += [note, duration]
        self.send(*data)

    def playSong(self, number):
        self.send(PLAY, number)

    def sensor(self, packet):
        """Reads one sensor packet and returns its value."""
        self.send(SENSORS, packet)
        size = 2 if packet in TWO_BYTE_PACKETS else 1
        data = b''
        while len(data) < size:
            received = self.connection.recv(size - len(data))
            if not received:
                raise ConnectionError('the Create closed the connection')
            data += received
        return struct.unpack('>h', data)[0] if size == 2 else data[0]

    def waitTime(self, tenths):
        """Runs the commands that follow after tenths of a second."""
        self.send(WAIT_TIME, tenths)

    def waitDistance(self, millimeters):
        """Runs the commands that follow once the robot has driven this far."""
        self.send(WAIT_DIST, *_word(millimeters))

    def waitAngle(self, degrees):
        """Runs the commands that follow once the robot has turned this far (counter-clockwise positive)."""
        self.send(WAIT_ANGLE, *_word(degrees))

    def close(self):
        self.connection.close()
